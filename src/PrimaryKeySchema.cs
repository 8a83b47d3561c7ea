namespace NDO
{
	using System.Data.SqlClient;

	/// <summary>
	/// 数据库表的主键架构定义。
	/// 
	/// 表可能没有主健、
	/// 主键可能是单列、
	/// 也可能是复合主键。
	/// </summary>
	public class PrimaryKeySchema
	{
		#region Members
		private TableSchema table;
		private string name;
		/// <summary>
		/// Starts empty, so a table without a primary key shows no columns instead of null.
		/// </summary>
		private ColumnSchemaCollection columns = new ColumnSchemaCollection();
		#endregion

		public PrimaryKeySchema()
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="table"></param>
		/// <param name="name"></param>
		public PrimaryKeySchema(TableSchema table, string name)
		{
			// Only stores the references. Nothing here attaches this key to the table.
			this.table = table;
			this.name = name;
		}

		#region Properties

		/// <summary>
		/// 所属表架构定义
		/// </summary>
		public TableSchema Table
		{
			set
			{
				table = value;
			}
			get
			{
				return table;
			}
		}

		/// <summary>
		/// 主键索引名称
		/// </summary>
		public string Name
		{
			set
			{
				name = value;
			}
			get
			{
				return name;
			}
		}

		/// <summary>
		/// 主键组成的列集合
		/// </summary>
		public ColumnSchemaCollection Columns
		{
			set
			{
				columns = value;
			}
			get
			{
				return columns;
			}
		}

		#endregion		
	}
}
