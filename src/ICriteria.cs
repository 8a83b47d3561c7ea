namespace NDO
{
	/// <summary>
	/// A part of a statement that renders as SQL text.
	/// </summary>
	public interface ICriteriaBase
	{
		string SqlString { get; }
	}

	/// <summary>
	/// A condition of a WHERE clause, bound to the query that renders it.
	/// </summary>
	public interface ICriteria : ICriteriaBase
	{
		Query Query { get; set; }
		string TableName { get; set; }
		LogicType ParentType { get; set; }
		object Clone();
	}
}
