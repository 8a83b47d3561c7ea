namespace NDO
{
	/// <summary>
	/// Comparison operators of the criteria.
	/// </summary>
	public enum Op
	{
		Equals,
		NotEquals,
		GreaterThan,
		GreaterOrEquals,
		LessThan,
		LessOrEquals,
		Like,
		NotLike,
		Between
	}

	/// <summary>
	/// How a criterion joins the one before it.
	/// </summary>
	public enum LogicType
	{
		And,
		Or,
		Not
	}

	/// <summary>
	/// Aggregate functions of Func.
	/// </summary>
	public enum FuncType
	{
		Count,
		Sum,
		Avg,
		Min,
		Max
	}

	/// <summary>
	/// The operations a Condition records as it is built.
	/// </summary>
	public enum ConditionOp
	{
		None,
		Equals,
		NotEquals,
		GreaterThan,
		GreaterOrEquals,
		LessThan,
		LessOrEquals,
		Like,
		NotLike,
		Between,
		NotBetween,
		In,
		NotIn,
		Not,
		And,
		Or,
		Add,
		Minus,
		Multiply,
		Divide,
		Mode
	}

	/// <summary>
	/// Cascading of a HasMany relation.
	/// </summary>
	public enum CasecadeEnum
	{
		None
	}
}
