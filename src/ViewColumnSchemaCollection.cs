namespace NDO
{
	/// <summary>
	/// 视图列集合
	/// </summary>
	public class ViewColumnSchemaCollection : BaseColumnSchemaCollection
	{
		/// <summary>
		/// 增加视图列架构到集合中
		/// </summary>
		/// <param name="col"></param>
		public void Add( ViewColumnSchema col )
		{
			// Same keying as the base collection: by Name, case-insensitive, with duplicates kept.
			base.BaseAdd(col.Name, col);
		}

		/// <summary>
		/// 按索引获得视图列架构
		/// </summary>
		public new ViewColumnSchema this[int index]
		{
			get
			{
				// Gives null when the entry is not a ViewColumnSchema.
				return base.BaseGet( index ) as ViewColumnSchema;
			}
		}

		/// <summary>
		/// 按名称获得视图列架构
		/// </summary>
		public new ViewColumnSchema this[string key]
		{
			get
			{
				return base.BaseGet( key ) as ViewColumnSchema;
			}
			set
			{
				base.BaseSet(key, value);
			}
		}

		/// <summary>
		/// 增加视图列架构到集合中
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public new void Add(string key, ViewColumnSchema value)
		{
			base.BaseAdd(key, value);
		}
			
	}
}
