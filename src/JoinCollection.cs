/*
 * Ordered list of Join objects, where Add appends without any check.
 */
namespace NDO
{
	using System.Collections;

	/// <summary>
	/// JoinCollection 的摘要说明。
	/// </summary>
	public class JoinCollection : System.Collections.CollectionBase
	{
		public void Add(Join join)
		{
			this.InnerList.Add(join);
		}
	}
}
