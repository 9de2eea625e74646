/*
 * Base for record classes. Its protected checks reject out-of-range field values by throwing
 * DataException, and its static helpers append typed, null-aware parameters to a command and open
 * a reader that is positioned on the first row.
 */
using System;

using Cedar.Data.Types;
using System.Data;
using System.Data.OleDb;

namespace Cedar.Data
{
	public abstract class DatabaseRecord
	{					   
		protected void CheckTpStringLength( ref TpString str, int maxLength )
		{
			if( str.Length > maxLength )
				throw new DataException( DataExceptionCode.InitTpStringTooLong, str.Length, maxLength );
		}

		/// <summary>
		/// Bounds are inclusive: with 1 and 10, the values 1 and 10 pass, while 0 and 11 throw.
		/// </summary>
		protected void	CheckTpInt32Range( ref TpInt32 int32, int rangeMin, int rangeMax )
		{
			if( int32.Native < rangeMin || int32.Native > rangeMax )
				throw new DataException( DataExceptionCode.InitTpInt32Range, int32.Native, rangeMin, rangeMax );
		}
		
		protected void	CheckTpInt16Range( ref TpInt16 int16, short rangeMin, short rangeMax )
		{
			if( int16.Native < rangeMin || int16.Native > rangeMax )
				throw new DataException( DataExceptionCode.InitTpInt16Range, int16.Native, rangeMin, rangeMax );
		}

		/// <summary>
		/// Any time-of-day part fails: 14:30 on a given day differs from that day's midnight and
		/// throws.
		/// </summary>
		protected void	CheckTpDateNoTime( ref TpDateTime datetime )
		{
			if( datetime.Native != datetime.Native.Date )
				throw new DataException( DataExceptionCode.InitTpDateNoTime );
		}
		
		/// <summary>
		/// Parameters are created unnamed and appended, so with OLE DB's positional placeholders
		/// the AddParam calls must follow the order of the placeholders in the command text; a null
		/// value is sent as DBNull.Value.
		/// </summary>
		public static void AddParam( IDbCommand dbCommand, TpBoolean par )
		{
			IDbDataParameter	dbParam	= dbCommand.CreateParameter();
			dbCommand.Parameters.Add( dbParam );

			dbParam.DbType	= DbType.Boolean;
			dbParam.Value	= par.IsNull ? DBNull.Value : par.Native as Object;
		}

		public static void AddParam( IDbCommand dbCommand, TpDateTime par )
		{
			IDbDataParameter	dbParam	= dbCommand.CreateParameter();
			dbCommand.Parameters.Add( dbParam );

			// OLE DB parameters get OleDbType.Date directly; any other provider gets the generic
			// DbType.DateTime.
			if( dbParam is OleDbParameter )
				( ( OleDbParameter )dbParam ).OleDbType	= OleDbType.Date;
			else
				dbParam.DbType	= DbType.DateTime;

			dbParam.Value	= par.IsNull ? DBNull.Value : par.Native as Object;
		}
	
		public static void AddParam( IDbCommand dbCommand, TpInt32 par )
		{
			IDbDataParameter	dbParam				= dbCommand.CreateParameter();
			dbCommand.Parameters.Add( dbParam );
												
			dbParam.DbType	= DbType.Int32;
			dbParam.Value	= par.IsNull ? DBNull.Value : par.Native as Object;
		}							
									  
		public static void AddParam( IDbCommand dbCommand, TpInt16 par )
		{
			IDbDataParameter	dbParam				= dbCommand.CreateParameter();
			dbCommand.Parameters.Add( dbParam );

			dbParam.DbType	= DbType.Int16;
			dbParam.Value	= par.IsNull ? DBNull.Value : par.Native as Object;
		}

		public static void SetParam( IDataParameter dbParameter, TpInt32 par )
		{
			dbParameter.DbType	= DbType.Int32;
			dbParameter.Value	= par.IsNull ? DBNull.Value : par.Native as Object;
		}										  

		public static void AddParam( IDbCommand dbCommand, TpString par )
		{
			IDbDataParameter	dbParam	= dbCommand.CreateParameter();
			dbCommand.Parameters.Add( dbParam );

			dbParam.DbType	= DbType.String;
			dbParam.Value	= par.IsNull ? DBNull.Value : par.Native as Object;
		}

		/// <summary>
		/// Returns the reader already on its first row, and the caller owns and must dispose it;
		/// further rows are not checked. With no rows, the reader is disposed here before the
		/// exception is thrown.
		/// </summary>
		public static IDataReader ReadSingleRecord( IDbCommand command )
		{
			IDataReader	reader	= command.ExecuteReader();
			if( !reader.Read() )
			{
				reader.Dispose();
				throw new DataException( DataExceptionCode.NoSingleRecordToLoad );
			}
			return reader;
		}
	}
}
