/*
 * Ordered list of procedure parameters, with lookup by name.
 */
namespace NDO
{
	using System;

	/// <summary>
	/// 存储过程参数集合，每个参数对应sqlserver一个存储过程参数
	/// </summary>
	public class ParameterSchemaCollection : System.Collections.CollectionBase
	{
		public ParameterSchemaCollection()
		{
		}

		public void Add(ParameterSchema param)
		{
			this.InnerList.Add(param);
		}

		/// <summary>
		/// 根据参数名称，返回对应的参数的描述
		/// </summary>
		public ParameterSchema this[string name]
		{
			get
			{
				// A null or blank name, or an empty list, yields null. Otherwise the scan returns
				// the first parameter whose Name equals the key exactly, case included, so "@Id"
				// does not find "@ID".
				if(name != null && name.Trim() != "" && this.InnerList.Count > 0)
				{
					foreach(ParameterSchema ps in this.InnerList)
					{
						if(ps.Name == name)
						{
							return ps;
						}
					}
				}

				return null;
			}
		}
	}
}
