/*
 * Table schemas keyed by name, with case ignored by the base default comparison. Add(col) keys by
 * col.Name, duplicate keys are kept, and string lookups return the first match or null.
 */
namespace NDO
{
	/// <summary>
	/// 数据库表架构集合，自动继承自NameObjectCollection集合类
	/// </summary>
	public class TableSchemaCollection : NameObjectCollection
	{
		public TableSchemaCollection()
		{
		}

		public void Add( TableSchema col )
		{
			base.BaseAdd(col.Name, col);
		}

		/// <summary>
		/// 通过索引获得数据库表架构
		/// </summary>
		public new TableSchema this[int index]
		{
			get
			{
				return base.BaseGet( index ) as TableSchema;
			}
		}

		/// <summary>
		/// 通过数据库表名获得数据库表架构
		/// </summary>
		public new TableSchema this[string key]
		{
			get
			{
				return base.BaseGet( key ) as TableSchema;
			}
			set
			{
				base.BaseSet( key, value );
			}
		}

		public new void Add(string key, TableSchema value)
		{
			base.BaseAdd(key, value);
		}
	}
}
