/*
 * Delegate signature for a method given an IDataReader over result rows; it returns nothing.
 */
using System.Data;

using Cedar.Data;

namespace Cedar.Data {
	public delegate void RowsProcessor( IDataReader dataReader ) ;
}
