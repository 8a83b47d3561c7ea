namespace NDO
{
	/// <summary>
	/// 基础表列集合
	/// </summary>
	public class BaseColumnSchemaCollection : NameObjectCollection
	{

		/// <summary>
		/// 增加基础表列到集合中
		/// </summary>
		/// <param name="col"></param>
		public void Add(BaseColumnSchema col)
		{
			// Keyed by col.Name with the base collection's case-insensitive keys. A repeated name
			// adds a second entry, and lookup by name returns the first.
			base.BaseAdd(col.Name, col);
		}

		/// <summary>
		/// 按索引获得基础表列
		/// </summary>
		public new BaseColumnSchema this[int index]
		{
			get
			{
				return base.BaseGet( index ) as BaseColumnSchema;
			}
		}

		/// <summary>
		/// 通过列的名称获得基础表列
		/// </summary>
		public new BaseColumnSchema this[string key]
		{
			get
			{
				return base.BaseGet( key ) as BaseColumnSchema;
			}
			set
			{
				// Replaces the first entry with this key, or adds one if the key is absent.
				base.BaseSet( key, value );
			}
		}

		/// <summary>
		/// 增加基础表列到集合中
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public new void Add(string key, BaseColumnSchema value)
		{
			base.BaseAdd(key, value);
		}
			
	}
}
