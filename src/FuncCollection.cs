/*
 * Ordered list of Func objects, where Add appends in call order without checks.
 */
namespace NDO
{
	using System;
	using System.Collections;

	/// <summary>
	/// 方法集合类，自动继承自CollectionBase集合
	/// </summary>
	public class FuncCollection : System.Collections.CollectionBase
	{
		public void Add(Func func)
		{
			this.InnerList.Add(func);
		}
	}
}
