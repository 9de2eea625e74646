// Stand-in for System.Data.OleDb with the Microsoft Jet OLE DB provider, which work on Windows only:
// just the members that Cedar.Data calls, handing the work on to SQLite through Microsoft.Data.Sqlite.
// A database file is a SQLite file (a zero-length file is an empty one); the faults that Cedar.Data
// maps come back under DAO's codes, as Jet gives them.
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection : SqliteConnection
	{
		/// <summary>
		/// Takes an OLE DB connection string: Data Source names the file, which must exist, and
		/// Mode Read opens it read-only, any other mode read-write. Foreign keys are enforced. The
		/// empty string that a new connection starts with is kept as it is.
		/// </summary>
		public override string ConnectionString
		{
			get { return base.ConnectionString; }
			set
			{
				if( string.IsNullOrEmpty( value ) )
				{
					base.ConnectionString	= value;
					return;
				}

				DbConnectionStringBuilder	oleDb	= new DbConnectionStringBuilder();
				oleDb.ConnectionString	= value;

				SqliteConnectionStringBuilder	sqlite	= new SqliteConnectionStringBuilder();
				sqlite.DataSource	= ( string )oleDb[ "Data Source" ];
				sqlite.Mode			= "Read".Equals( oleDb[ "Mode" ] ) ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWrite;
				sqlite.ForeignKeys	= true;
				sqlite.Pooling		= false;
				base.ConnectionString	= sqlite.ToString();
			}
		}

		/// <summary>
		/// Also made by SqliteTransaction for its own statements, so it takes the pending
		/// transaction as SqliteConnection does.
		/// </summary>
		public override OleDbCommand CreateCommand()
		{
			OleDbCommand	command	= new OleDbCommand();
			command.Connection		= this;
			command.CommandTimeout	= DefaultTimeout;
			command.Transaction		= Transaction;
			return command;
		}
	}

	public class OleDbCommand : SqliteCommand
	{
		/// <summary>
		/// Numbers the positional ? placeholders outside quoted text as ?1, ?2 ..., and answers
		/// @@IDENTITY with the connection's last inserted row id.
		/// </summary>
		public override string CommandText
		{
			get { return base.CommandText; }
			set
			{
				StringBuilder	text		= new StringBuilder();
				int				placeholder	= 0;
				char			quote		= '\0';
				foreach( char c in value ?? string.Empty )
				{
					if( quote == '\0' && ( c == '\'' || c == '"' ) )
						quote = c;
					else if( c == quote )
						quote = '\0';

					text.Append( c );
					if( c == '?' && quote == '\0' )
						text.Append( ++placeholder );
				}
				base.CommandText	= text.Replace( "@@IDENTITY", "last_insert_rowid()" ).ToString();
			}
		}

		public override OleDbParameter CreateParameter()
		{
			return new OleDbParameter();
		}

		public override int ExecuteNonQuery()
		{
			return Execute( base.ExecuteNonQuery );
		}

		public override object ExecuteScalar()
		{
			return Execute( base.ExecuteScalar );
		}

		public override SqliteDataReader ExecuteReader( CommandBehavior behavior )
		{
			return Execute( () => base.ExecuteReader( behavior ) );
		}

		/// <summary>
		/// Names the parameters after their places, then runs the command; SQLite's faults are
		/// thrown on as OleDbException.
		/// </summary>
		private T Execute<T>( Func<T> execute )
		{
			for( int i = 0; i < Parameters.Count; i++ )
				Parameters[ i ].ParameterName	= "?" + ( i + 1 );
			try
			{
				return execute();
			}
			catch( SqliteException exc )
			{
				throw new OleDbException( exc, CommandText.TrimStart().StartsWith( "INSERT", StringComparison.OrdinalIgnoreCase ) );
			}
		}
	}

	public enum OleDbType
	{
		Date	= 7,
	}

	public class OleDbParameter : SqliteParameter
	{
		private OleDbType	oleDbType;

		/// <summary>Date, the only type that Cedar.Data sets, stores a date and time</summary>
		public OleDbType OleDbType
		{
			get { return oleDbType; }
			set
			{
				oleDbType	= value;
				DbType		= DbType.DateTime;
			}
		}
	}

	public class OleDbError
	{
		public string	SQLState	{ get; }

		public OleDbError( string sqlState )
		{
			SQLState	= sqlState;
		}
	}

	public class OleDbException : DbException
	{
		private const int	SQLITE_CONSTRAINT_FOREIGNKEY	= 787;
		private const int	SQLITE_CONSTRAINT_PRIMARYKEY	= 1555;
		private const int	SQLITE_CONSTRAINT_UNIQUE		= 2067;

		public IReadOnlyList<OleDbError>	Errors	{ get; }

		/// <summary>
		/// One error whose SQLState is DAO's code for a duplicate key (3022), for an insert whose
		/// related record is missing (3201) or for a change that related records block (3200), and
		/// otherwise SQLite's error code.
		/// </summary>
		public OleDbException( SqliteException exc, bool insert ) : base( exc.Message, exc )
		{
			string	sqlState;
			switch( exc.SqliteExtendedErrorCode )
			{
				case SQLITE_CONSTRAINT_PRIMARYKEY:
				case SQLITE_CONSTRAINT_UNIQUE:		sqlState = "3022"; break;
				case SQLITE_CONSTRAINT_FOREIGNKEY:	sqlState = insert ? "3201" : "3200"; break;
				default:							sqlState = exc.SqliteErrorCode.ToString(); break;
			}
			Errors	= new OleDbError[] { new OleDbError( sqlState ) };
		}
	}
}
