using System;

namespace NDO
{
	/// <summary>
	/// A table, view or other named object that the database does not have.
	/// </summary>
	public class NotFoundException : Exception
	{
		public NotFoundException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A misuse of a record or query, such as a column that the table does not have.
	/// </summary>
	public class ActiveRecordException : Exception
	{
		public ActiveRecordException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A write that leaves a required column without a value.
	/// </summary>
	public class ColumnValueNullException : Exception
	{
		public ColumnValueNullException(string message) : base(message)
		{
		}
	}
}
