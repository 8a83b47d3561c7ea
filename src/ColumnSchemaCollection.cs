namespace NDO
{
	/// <summary>
	/// 数据库表架构集合
	/// </summary>
	public class ColumnSchemaCollection : BaseColumnSchemaCollection
	{

		/// <summary>
		/// 增加表架构到集合中
		/// </summary>
		/// <param name="col"></param>
		public void Add( ColumnSchema col )
		{
			// Same keying as the base collection: by Name, case-insensitive, with duplicates kept.
			base.BaseAdd(col.Name, col);
		}

		/// <summary>
		/// 按索引获得表架构
		/// </summary>
		public new ColumnSchema this[int index]
		{
			get
			{
				// Gives null when the entry is not a ColumnSchema, e.g. a BaseColumnSchema added
				// through the base Add.
				return base.BaseGet( index ) as ColumnSchema;
			}
		}

		/// <summary>
		/// 按名称获得表架构
		/// </summary>
		public new ColumnSchema this[string key]
		{
			get
			{
				return  base.BaseGet( key ) as ColumnSchema;
			}
			set
			{
				base.BaseSet(key, value);
			}
		}

		/// <summary>
		/// 增加表架构到集合中
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public new void Add(string key, ColumnSchema value)
		{
			base.BaseAdd(key, value);
		}
			
	}
}
