namespace Simple {

	public enum DataType {
		FLOAT,			// FLOAT
		INT,			// INTEGER
		STRING,			// STRING
		/// <summary>
		/// Marks an empty line or an empty token.
		/// </summary>
		NOTYPE
	}

}
