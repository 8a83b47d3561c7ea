/*
 * Stored procedures keyed by name on NameObjectCollectionBase, whose default key comparison
 * ignores case. Add(col) keys by col.Name, and the base keeps duplicate keys, so a string lookup
 * returns the first match. The typed indexers cast with as, so a stored value of another type
 * reads as null.
 */
namespace NDO
{
	/// <summary>
	/// 存储过程架构集合，管理数据库中的存储过程
	/// </summary>
	public class ProcedureSchemaCollection : NameObjectCollection
	{

		public ProcedureSchemaCollection()
		{
		}

		#region Members

		public void Add( ProcedureSchema col )
		{
			base.BaseAdd(col.Name, col);
		}
		#endregion


		#region Properties

		/// <summary>
		/// 按索引获得存储过程
		/// </summary>
		public new ProcedureSchema this[int index]
		{
			get
			{
				return base.BaseGet( index ) as ProcedureSchema;
			}
		}

		/// <summary>
		/// 按名称、键值获得存储过程
		/// </summary>
		public new ProcedureSchema this[string key]
		{
			get
			{
				return base.BaseGet( key ) as ProcedureSchema;
			}
			// Replaces the value of the first entry with this key, or adds a new entry if none
			// exists.
			set
			{
				base.BaseSet(key, value);
			}
		}

		#endregion

		#region Methods

		public new void Add(string key, ProcedureSchema value)
		{
			base.BaseAdd(key, value);
		}

		#endregion
	}
}
