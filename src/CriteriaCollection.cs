/*
 * Ordered list of criteria, where Add appends in call order without checking for null or
 * duplicates.
 */
namespace NDO
{
	using System.Collections;

	/// <summary>
	/// 标准集合类，自动继承自CollectionBase集合
	/// </summary>
	public class CriteriaCollection : System.Collections.CollectionBase
	{
		public void Add(ICriteria criteria)
		{
			this.InnerList.Add(criteria);
		}

	}
}
