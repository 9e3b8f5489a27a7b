namespace Ralnedex.Table
{
	/// <summary>
	/// Kind of data a column holds. The mixed-case names are the same kinds under the names other
	/// parts' tables use, so the table sorts, aligns, filters and counts them alike.
	/// </summary>
	public enum TableColumnType
	{
		INT,
		FLOAT,
		STRING,
		DATE,
		PARENT,
		DOUBLE = FLOAT,
		Int = INT,
		Number = INT,
		CenterInt32 = INT,
		Float = FLOAT,
		Double = FLOAT,
		CenterFloat = FLOAT,
		String = STRING,
		Object = STRING,
		Others = STRING,
		Date = DATE,
		DateTime = DATE,
		Array = PARENT
	}

	/// <summary>
	/// Direction a column is currently sorted in.
	/// </summary>
	public enum SortedType
	{
		NONE,
		ASCENDING,
		DESCENDING
	}
}
