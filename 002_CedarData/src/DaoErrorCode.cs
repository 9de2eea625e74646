namespace Cedar.Data {
	/// <summary>
	/// DAO's error codes, as the Jet provider gives them in an OleDbError's SQLState.
	/// </summary>
	enum DaoErrorCode {
		E_DAO_KeyDuplicate			= 3022,
		E_DAO_IntegrityViolMasterM	= 3200,
	}
}
