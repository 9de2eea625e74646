/*
 * Defines the data module's exception, which passes its code to the base exception both as an
 * integer and by name, along with format arguments. Also defines a struct that carries a fault
 * mask and an expected row count into Database.ExecuteNonQuery, and brings the row count and any
 * caught exception back through its ref parameter.
 */
using System;

using System.Data.OleDb;

namespace Cedar.Data
{
	internal sealed class DataException : CedarModuleException
	{
		

		const string		ExceptionModule	= "DATA";

		DataExceptionCode		dataExcCode;

							
		public DataException( DataExceptionCode code, Exception innerException, params object[] excParams ) :
			base( typeof( DataException ), ExceptionModule, ( int )code, innerException, code.ToString(), excParams )
		{
			this.dataExcCode	= code;
		}

		public DataException( DataExceptionCode code, params object[] excParams ) : this( code, null, excParams )
		{
		}
	}
	
	public struct ExecuteNonQueryParams
	{

		internal int				rowsProcessed;
		/// <summary>
		/// Zero turns off the row-count check in Database.ExecuteNonQuery.
		/// </summary>
		internal int				expectedRowsProcessed;
		internal SqlFaults			faultsToCatch;
		internal Exception	exceptionCaught;

		public int					RowsProcessed
		{
			get { return rowsProcessed; }
		}

		public Exception	ExceptionCaught
		{
			get { return exceptionCaught; }
		}

		public ExecuteNonQueryParams( SqlFaults ftc )
		{
			rowsProcessed			= 0;
			expectedRowsProcessed	= 0;
			faultsToCatch			= ftc;
			exceptionCaught			= null;
			
		}

		public ExecuteNonQueryParams( SqlFaults ftc, int expRows )
		{
			rowsProcessed			= 0;
			expectedRowsProcessed	= expRows;
			faultsToCatch			= ftc;
			exceptionCaught			= null;
		}
	}
}
