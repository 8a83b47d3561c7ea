/*
 * Ordered list of relations. The indexer casts with as and throws for an index out of range.
 */
namespace NDO
{
	/// <summary>
	/// RelationSchemaCollection 的摘要说明。
	/// </summary>
	public class RelationSchemaCollection : System.Collections.CollectionBase
	{
		public void Add(RelationSchema rs)
		{
			this.InnerList.Add(rs);
		}

		public RelationSchema this[int index]
		{
			get
			{
				return this.InnerList[index] as RelationSchema;
			}

		}
	}
}
