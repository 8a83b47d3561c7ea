/*
 * Criteria that combine or negate other criteria. The two-argument constructor records the logic
 * type and also stamps it onto the wrapped criterion's ParentType, which SimpleCriteria reads to
 * name its parameter. Or and Not call Bind on their inner criteria each time SqlString is read, so
 * inner criteria built without a query or table borrow this one's before they render. And only
 * prefixes its inner text with "AND " and does no binding.
 */
namespace NDO
{
	using System;

	/// <summary>
	/// LogicCriteria 的摘要说明。
	/// </summary>
	public abstract class LogicCriteria : AbtractCriteria
	{
		public ICriteria Criteria;
		public LogicType Type;

		protected internal LogicCriteria()
		{
		}

		protected internal LogicCriteria(LogicType type,ICriteria criteria)
		{
			this.Criteria = criteria;
			this.Type = type;
			// Without this step, the wrapped criterion keeps its default And parent type.
			criteria.ParentType = type;
		}

		/// <summary>
		/// An inner criterion with no query or table of its own takes this one's.
		/// </summary>
		protected void Bind(ICriteria criteria)
		{
			if (criteria.Query == null)
			{
				criteria.Query = query;
			}
			if (criteria.TableName == null || criteria.TableName.Trim() == "")
			{
				criteria.TableName = tableName;
			}
		}
	}

	/// <summary>
	/// AndCriteria 的摘要说明。
	/// </summary>
	internal class AndCriteria : LogicCriteria
	{
		protected internal AndCriteria(ICriteria criteria) : base(LogicType.And,criteria)
		{
		}

		public override string SqlString
		{
			get
			{
				return "AND " + Criteria.SqlString;
			}
		}

		public override object Clone()
		{
			return new AndCriteria(Criteria.Clone () as ICriteria);
		}
	}
	/// <summary>
	/// Either of two criteria: (first OR second).
	/// </summary>
	internal class OrCriteria : LogicCriteria
	{
		private ICriteria first;

		/// <summary>
		/// Only the second criterion goes to the base constructor, so only it gets ParentType Or,
		/// while the first keeps And. In a parameter query this lets the second one add "_OR" when
		/// its name, such as "age", is already in Params.
		/// </summary>
		protected internal OrCriteria(ICriteria criteria1, ICriteria criteria2) : base(LogicType.Or, criteria2)
		{
			this.first = criteria1;
		}

		protected internal OrCriteria(string columnName, object paramValue, object anotherParamValue)
			: this(columnName, Op.Equals, paramValue, Op.Equals, anotherParamValue)
		{
		}

		protected internal OrCriteria(string columnName, Op op1, object paramValue, Op op2, object anotherParamValue)
			: this(new SimpleCriteria(op1, columnName, paramValue), new SimpleCriteria(op2, columnName, anotherParamValue))
		{
		}

		protected internal OrCriteria(string tableName, string columnName, object paramValue, object anotherParamValue)
			: this(tableName, columnName, Op.Equals, paramValue, Op.Equals, anotherParamValue)
		{
		}

		protected internal OrCriteria(string tableName, string columnName, Op op1, object paramValue, Op op2, object anotherParamValue)
			: this(new SimpleCriteria(op1, tableName, columnName, paramValue), new SimpleCriteria(op2, tableName, columnName, anotherParamValue))
		{
		}

		public override string SqlString
		{
			get
			{
				// Binding must come before reading SqlString, because the SimpleCriteria built by
				// the column-name constructors have no query and PrepareColumn needs one.
				Bind(first);
				Bind(Criteria);
				return "(" + first.SqlString + " OR " + Criteria.SqlString + ")";
			}
		}

		public override object Clone()
		{
			return new OrCriteria(first.Clone() as ICriteria, Criteria.Clone() as ICriteria);
		}
	}

	/// <summary>
	/// The negation of a criterion: NOT (criterion).
	/// </summary>
	internal class NotCriteria : LogicCriteria
	{
		protected internal NotCriteria(ICriteria criteria) : base(LogicType.Not, criteria)
		{
		}

		public override string SqlString
		{
			get
			{
				Bind(Criteria);
				return "NOT (" + Criteria.SqlString + ")";
			}
		}

		public override object Clone()
		{
			return new NotCriteria(Criteria.Clone() as ICriteria);
		}
	}
}
