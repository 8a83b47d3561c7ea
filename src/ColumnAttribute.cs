/*
 * Data-less marker attribute for properties or fields, where only its presence carries meaning.
 */
namespace NDO
{
	using System;

	/// <summary>
	/// 列属性声明，仅供NDO类型代理定义属性。
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | 
		AttributeTargets.Field )]
	public class ColumnAttribute : Attribute
	{
		public ColumnAttribute()
		{

		}
	}
}
