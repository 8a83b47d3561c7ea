/*
 * View schemas keyed by name on the base collection, whose default key comparison ignores case.
 * Duplicate keys are kept, and string lookups return the first match, or null if that value is not
 * a ViewSchema.
 */
namespace NDO
{
	/// <summary>
	/// 数据库视图框架集合，管理数据库中的视图
	/// </summary>
	public class ViewSchemaCollection : NameObjectCollection
	{

		public ViewSchemaCollection()
		{
		}

		public void Add( ViewSchema col )
		{
			base.BaseAdd(col.Name, col);
		}

		/// <summary>
		/// 按索引获得表
		/// </summary>
		public new ViewSchema this[int index]
		{
			get
			{
				return base.BaseGet( index ) as ViewSchema;
			}
		}

		/// <summary>
		/// 按名称获得表
		/// </summary>
		public new ViewSchema this[string key]
		{
			get
			{
				return base.BaseGet( key ) as ViewSchema;
			}
			set
			{
				base.BaseSet( key, value );
			}
		}

		public new void Add(string key, ViewSchema value)
		{
			base.BaseAdd(key, value);
		}
	}
}
