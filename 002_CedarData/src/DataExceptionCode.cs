/*
 * Internal enum naming data-layer failure cases, such as range or row-count errors.
 */
namespace Cedar.Data {
	enum DataExceptionCode {
		InitTpDateNoTime,
		InitTpInt16Range,
		InitTpInt32Range,
		InitTpStringTooLong,
		InvalidNumOfRowsProcessed,
		NoSingleRecordToLoad,
	}
}
