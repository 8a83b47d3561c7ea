namespace NDO
{
	/// <summary>
	/// 此类表示SQL Having 语句。
	/// </summary>
	public class Having : Where
	{
		public Having(Query query, ICriteria criteria) : base(query, criteria)
		{
		}

		/// <summary>
		/// 克隆出一个和本对象内容完全相同的查询条件
		/// </summary>
		/// <returns></returns>
		public new object Clone()
		{
			// Unlike Where.Clone, this clones the primary criterion; the added ones are carried
			// over as they are. It hides Where.Clone rather than overriding it, so a call through
			// a Where reference returns a plain Where.
			Having having = new Having( this.query , this.Criteria.Clone() as ICriteria );
			foreach( ICriteria c in Criterias )
				having.Criterias.Add( c );
			return having;
		}
	}
}
