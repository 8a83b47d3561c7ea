/*
 * Describes one foreign-key link between two tables as four names set by callers, and renders it
 * as an equality.
 */
namespace NDO
{
	/// <summary>
	/// 关系是由两张表来定义的，一张称为主表，另外一张称为从表
	/// 主表的字段与从表的引用进行相联
	/// 关系的定义，就是将主表与从表的对等的字段进行重新描述
	/// </summary>
	public class RelationSchema
	{
		#region Properties

		/// <summary>
		/// 通过列的名称获得，主表的名称
		/// </summary>
		public string PrimaryKeyTable
		{
			set
			{
				primaryKeyTable = value;
			}
			get
			{
				return primaryKeyTable;
			}
		}

		/// <summary>
		/// 通过列的名称获得，从表的名称
		/// </summary>
		public string ForeignKeyTable
		{
			set
			{
				foreignKeyTable = value;
			}
			get
			{
				return foreignKeyTable;
			}
		}

		/// <summary>
		/// 通过列的名称获得，主键的列名称
		/// </summary>
		public string PrimaryKeyColumn
		{
			set
			{
				primaryKeyColumn = value;
			}
			get
			{
				return primaryKeyColumn;
			}
		}

		/// <summary>
		/// 通过列的名称获得，引用列的名称
		/// </summary>
		public string ForeignKeyColumn
		{
			set
			{
				foreignKeyColumn = value;
			}
			get
			{
				return foreignKeyColumn;
			}
		}

		#endregion

		#region Members
		//主表名
		private string primaryKeyTable;
		//从表名        
		private string foreignKeyTable;
		//主表字段
		private string primaryKeyColumn;
		//从表的引用字段
		private string foreignKeyColumn;
		#endregion
		
		public override string ToString()
		{
			// Foreign side first, names unquoted: Orders.CustomerId against Customers.Id gives
			// "Orders.CustomerId = Customers.Id". Unset names print as empty.
			return string.Format("{0}.{1} = {2}.{3}", foreignKeyTable, foreignKeyColumn,
				primaryKeyTable, primaryKeyColumn);
		}
	}
}
