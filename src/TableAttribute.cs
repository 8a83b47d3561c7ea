namespace NDO
{
	using System;

	/// <summary>
	/// 表属性描述
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TableAttribute : Attribute
	{
		/// <summary>
		/// 默认构造函数
		/// </summary>
		public TableAttribute()
		{

		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="tableName"></param>
		public TableAttribute(string tableName)
		{
			// ReadOnly stays false unless the two-argument constructor or the setter changes it.
			this.tableName = tableName;
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="readOnly"></param>
		public TableAttribute(string tableName, bool readOnly)
		{
			this.tableName = tableName;
			// Marks the mapped table as read-only.
			this.readOnly = readOnly;
		}

		/// <summary>
		/// NDO 映射数据库表的名称
		/// </summary>
		public string TableName
		{
			set
			{
				tableName = value;
			}
			get
			{
				return tableName;
			}
		}

		/// <summary>
		/// 是否只读表
		/// </summary>
		public bool ReadOnly
		{
			set
			{
				readOnly = value;
			}
			get
			{
				return readOnly;
			}
		}

		private string tableName;
		private bool readOnly = false;

	}
}
