/*
 * Public enum of three open modes: read, read-write or exclusive.
 */
namespace Cedar.Data.MsAccess {
	public enum MsAccessOpenMode {
		Read,
		ReadWrite,
		Exclusive,
		}
}
