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
			criteria.ParentType = type;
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
}
