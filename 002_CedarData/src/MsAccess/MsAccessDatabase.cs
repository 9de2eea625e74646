/*
 * Opens a Jet OLE DB file with a chosen share mode and keeps its path, which serves as the
 * database name until the database is closed.
 */
using System;

namespace Cedar.Data.MsAccess
{
	public sealed class MsAccessDatabase : OleDbDatabase
	{
		
		string		msAccessFilePath	= null;

		public MsAccessDatabase() : base()
		{
		}
		

		public override string Name
		{
			get { return StringEx.Normalize( msAccessFilePath ); }
		}


		/// <summary>
		/// Clearing the path before the base raises DatabaseClosed means listeners already see an
		/// empty Name.
		/// </summary>
		protected override void OnDatabaseClosed()
		{
			msAccessFilePath	= null;
		
			base.OnDatabaseClosed();
		}

		private string BuildConnectionString( string mdbFilePath, MsAccessOpenMode openMode )
		{
			return string.Format( "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source={0};Mode={1};Jet OLEDB:Engine Type=5;",
									mdbFilePath, 
									MsAccessModeToString( openMode ) );

		}

		/// <summary>
		/// Any mode other than Exclusive or ReadWrite falls back to read-only.
		/// </summary>
		private string MsAccessModeToString( MsAccessOpenMode accessOpenMode )
		{
			switch( accessOpenMode )
			{

				case MsAccessOpenMode.Exclusive: return OpenModeAccessExclusive;
				case MsAccessOpenMode.ReadWrite: return OpenModeAccessReadWrite;
				default: return OpenModeAccessReadOnly;
			}
		}

		public void OpenMsAccess( string mdbFilePath, MsAccessOpenMode openMode )
		{
			ThrowOnWrongState();
			Dbg.ParameterIsVoidString( mdbFilePath, "mdbFilePath" );
			Dbg.ConditionPositive( IsOpen, "Database file is already open" );
	
			try
			{
				OpenOleDb( BuildConnectionString( mdbFilePath, openMode ) );
				// The path is recorded only after the connection opens.
				this.msAccessFilePath	= mdbFilePath;
			}
			catch
			{
				this.msAccessFilePath = string.Empty;
				throw;
			}
		}
	}
}
