/*
 * Defines combinable SQL fault bit flags, and a struct pairing faults to catch with the fault and
 * exception caught.
 */
using System;

namespace Cedar.Data {
	[Flags]
	public enum SqlFaults {
	   NoFault					= 0x00,
	   DuplicateValue			= 0x01,
	   CantDeleteForeignKey		= 0x02,
	   }

	public struct SqlQueryParam {
	   public SqlFaults faultsToCatch;
	   public SqlFaults faultCaught;
	   public Exception exceptionCaught;
	   }
}
