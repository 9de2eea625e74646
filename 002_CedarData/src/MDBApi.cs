/*
 * Wraps a database connection with at most one transaction, which every text command picks up,
 * plus helpers that run commands, check affected row counts and map provider errors to SqlFaults.
 * Database holds the transaction and leaves the connection and error mapping to subclasses.
 * OleDbDatabase supplies an OleDbConnection created in its constructor and decodes OleDb errors.
 * Closing or disposing rolls back any open transaction before the connection closes, and the
 * DatabaseClosed event fires last.
 */
using System;

using System.Data;
using System.Data.OleDb;

namespace Cedar.Data
{
	public abstract class Database : DisposableEx
	{
		public abstract string					Name			{ get; }

		public		   event EventHandler		DatabaseClosed;

		private IDbTransaction dbTransaction = null;

		protected	Database() {}

		public void CloseDatabase()
		{
			ThrowIfDisposed();
			
			// Any uncommitted work is rolled back before the connection closes.
			ReleaseTransaction();
			CloseDatabaseConnection();

			OnDatabaseClosed();
		}

		protected virtual void OnDatabaseClosed()
		{
			if( DatabaseClosed != null )
				DatabaseClosed( this, EventArgs.Empty );
		}

		public void ReleaseTransaction()
		{
			if( dbTransaction != null )
			{
				dbTransaction.Rollback();
				dbTransaction.Dispose();
				dbTransaction = null;
			}
		}

		public void StartTransaction()
		{
			Dbg.ConditionNotNull( dbTransaction, "Nested transactions are not supported" );
			Dbg.ConditionNull( DbConnection, "Cannot start a transaction because the connection is closed" );

			dbTransaction = DbConnection.BeginTransaction();
		}

		public void CommitTransaction()
		{
			Dbg.ConditionNull( dbTransaction, "Cannot commit non-existent transaction" );

			dbTransaction.Commit();
			dbTransaction.Dispose();
			dbTransaction = null;
		}

		/// <summary>
		/// Reads the last identity value generated on this connection, so it must run on the same
		/// open connection after the insert; it also joins the current transaction.
		/// </summary>
		public object GetIdentity()
		{
			using( IDbCommand dbCommand = CreateTextCommand() )
			{
				dbCommand.CommandText	= "SELECT @@IDENTITY";
				return dbCommand.ExecuteScalar();
			}
		}
		

		private void CloseDatabaseConnection()
		{
			if( IsOpen )
				DbConnection.Close();
		}

		public bool IsOpen
		{
			get { return DbConnection != null && DbConnection.State == ConnectionState.Open; }
		}
		protected void ThrowOnWrongState()
		{
			ThrowIfDisposed();
			Dbg.ConditionNull( DbConnection, "There is no valid connection to perform any operation", 1 );
		}

		public IDbCommand CreateTextCommand()
		{
			IDbCommand cmd	= DbConnection.CreateCommand();
			
			cmd.CommandType = CommandType.Text;
			// Null when no transaction is active, so only commands created after StartTransaction
			// and before commit or release run inside it.
			cmd.Transaction = dbTransaction;

			return cmd;
		}

		public void ProcessRows( IDbCommand dbCmd, RowsProcessor processor )
		{
			Dbg.ParameterIsNull( dbCmd,		"dbCmd" );
			Dbg.ParameterIsNull( processor, "processor" );

			using( IDataReader dataReader = dbCmd.ExecuteReader() )
				while( dataReader.Read() )
					processor( dataReader );
		}

		/// <summary>
		/// Only OleDbException is caught here, so a row-count mismatch throws a DataException that
		/// escapes to the caller. With expected 1 and 0 rows affected it throws; with expected 0,
		/// any count passes.
		/// </summary>
		public SqlFaults ExecuteNonQuery( IDbCommand dbCommand, ref ExecuteNonQueryParams enqParams )
		{
			SqlFaults	faultCode;
			try
			{
				enqParams.rowsProcessed	  = dbCommand.ExecuteNonQuery();
				enqParams.exceptionCaught = null;
				if( enqParams.expectedRowsProcessed != 0 && ( enqParams.expectedRowsProcessed != enqParams.rowsProcessed ) )
					throw new DataException( DataExceptionCode.InvalidNumOfRowsProcessed,
														enqParams.rowsProcessed, enqParams.expectedRowsProcessed );
				faultCode = SqlFaults.NoFault;
			}
			catch( OleDbException dbExc )
			{
				enqParams.exceptionCaught	= dbExc;
				enqParams.rowsProcessed		= 0;

				// Provider errors are translated by the subclass, which returns a fault only if it
				// is in the caller's mask and otherwise rethrows.
				faultCode = HandleDbException( dbExc, enqParams.faultsToCatch );
			}
			return faultCode;
		}

		public void ExecuteNonQuery1Row( IDbCommand dbCommand )
		{
			ExecuteNonQueryNRows( dbCommand, 1 );
		}

		/// <summary>
		/// Requires an exact match; for example, 2 rows affected when 1 was expected throws.
		/// </summary>
		public void ExecuteNonQueryNRows( IDbCommand dbCommand, int rowsNumber )
		{
			int rowsProcessed = dbCommand.ExecuteNonQuery();
			if( rowsProcessed != rowsNumber )
				throw new DataException( DataExceptionCode.InvalidNumOfRowsProcessed, rowsProcessed, rowsNumber );
		}

		public abstract IDbConnection DbConnection { get; }

		protected abstract SqlFaults HandleDbException( Exception exc, SqlFaults faults );
	}
	
	public abstract class OleDbDatabase : Database
	{
		protected const string		OpenModeAccessExclusive	= "Share Exclusive";
		protected const string		OpenModeAccessReadWrite	= "ReadWrite";
		protected const string		OpenModeAccessReadOnly	= "Read";

		private OleDbConnection oleDbConnection;

		protected OleDbDatabase()
		{
			oleDbConnection = new OleDbConnection();
		}

		public override IDbConnection DbConnection
		{
			get { return oleDbConnection; }
		}

		/// <summary>
		/// Closing first rolls back a pending transaction, and nulling the field stops a second
		/// disposal from closing or disposing again.
		/// </summary>
		protected override void Dispose( bool fDisposing )
		{
			if( fDisposing && oleDbConnection != null )
			{
				CloseDatabase();
				
				oleDbConnection.Dispose();
				oleDbConnection = null;
			}

			base.Dispose( fDisposing );
		}

		protected void OpenOleDb( string connectionString )
		{
			Dbg.ParameterIsVoidString( connectionString, "connectionString" );
			Dbg.ConditionNull( oleDbConnection, "No OleDB connection" );

			oleDbConnection.ConnectionString	= connectionString;
			oleDbConnection.Open();
		}

		protected override SqlFaults HandleDbException( Exception exceptionCaught, SqlFaults faultsToCatch )
		{
			Dbg.ParameterType( exceptionCaught, typeof( OleDbException ), "exceptionCaught" );
			OleDbException dbException = ( OleDbException )exceptionCaught;

			Dbg.ConditionNegative(	dbException.Errors.Count == 1, "Single OleDbError expected" );

			OleDbError dbError = dbException.Errors[0];

			SqlFaults faultCode	= SqlFaults.NoFault;
			// SQLState is parsed as an integer and cast to DaoErrorCode; codes other than the two
			// listed leave NoFault.
			switch( ( DaoErrorCode )int.Parse( dbError.SQLState ) )
			{
				case DaoErrorCode.E_DAO_KeyDuplicate: faultCode = SqlFaults.DuplicateValue; break;
				case DaoErrorCode.E_DAO_IntegrityViolMasterM: faultCode = SqlFaults.CantDeleteForeignKey; break;
			}

			// Treats SqlFaults as flags: the mapped fault is returned only when it shares a bit
			// with faultsToCatch, and otherwise the original exception is rethrown.
			if( ( faultCode & faultsToCatch ) != 0 )
				return faultCode;
			else
				throw exceptionCaught;
		}
	}
}
