/*
 * Wraps the values of boolean, date-time, 16-bit, 32-bit and string columns. Each keeps its value
 * in a nullable field that only the constructor sets, so a struct made with default or new()
 * reports IsNull.
 */
using System;

namespace Cedar.Data.Types
{
	// Values of the database's column types that may be null; the default value is the null one.

	public struct TpBoolean
	{
		private readonly bool?		value;

		public TpBoolean( bool native )	{ value = native; }

		public bool		IsNull	{ get { return value == null; } }
		/// <summary>
		/// Native gives the type's default (false, 0 or DateTime.MinValue) for null. IsNull is the
		/// only way to tell null from a stored default.
		/// </summary>
		public bool		Native	{ get { return value.GetValueOrDefault(); } }
	}

	public struct TpDateTime
	{
		private readonly DateTime?	value;

		public TpDateTime( DateTime native )	{ value = native; }

		public bool		IsNull	{ get { return value == null; } }
		public DateTime	Native	{ get { return value.GetValueOrDefault(); } }
	}

	public struct TpInt16
	{
		private readonly short?		value;

		public TpInt16( short native )	{ value = native; }

		public bool		IsNull	{ get { return value == null; } }
		public short	Native	{ get { return value.GetValueOrDefault(); } }
	}

	public struct TpInt32
	{
		private readonly int?		value;

		public TpInt32( int native )	{ value = native; }

		public bool		IsNull	{ get { return value == null; } }
		public int		Native	{ get { return value.GetValueOrDefault(); } }
	}

	public struct TpString
	{
		private readonly string		value;

		public TpString( string native )	{ value = native; }

		public bool		IsNull	{ get { return value == null; } }
		/// <summary>
		/// Unlike the other types, Native here is null for a null value, while Length gives 0 for
		/// both null and "".
		/// </summary>
		public string	Native	{ get { return value; } }
		public int		Length	{ get { return value == null ? 0 : value.Length; } }
	}
}
