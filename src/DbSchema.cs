/*
 * Container for one database's schema. The table, view and procedure collections are created empty
 * by field initializers, which run before the constructor even though they are declared last, so
 * they are never null unless a setter assigns null. The three name lists start null and stay null
 * until a caller sets them. Getters return the held instances, so adding to Tables changes this
 * schema.
 */
namespace NDO
{
	using System.Collections.Specialized;
	using System.Data.SqlClient;

	/// <summary>
	/// 数据库架构，包含数据库全部表、视图、存储过程的架构信息
	/// </summary>
	public class DbSchema
	{

		private StringCollection tableList;
		private StringCollection viewList;
		private StringCollection spList;
    
		/// <summary>
		/// 表架构集合
		/// </summary>
		public TableSchemaCollection Tables
		{
			set
			{
				tables = value;
			}
			get
			{
				return tables;
			}
		}

		/// <summary>
		/// 视图框架集合
		/// </summary>
		public ViewSchemaCollection Views
		{
			set
			{
				views = value;
			}
			get
			{
				return views;
			}
		}

		/// <summary>
		/// 存储过程框架集合
		/// </summary>
		public ProcedureSchemaCollection Procedures
		{
			set
			{
				procedures = value;
			}
			get
			{
				return procedures;
			}
		}

		/// <summary>
		/// 表名称集合，仅部分情况下有效
		/// </summary>
		public StringCollection TableList
		{
			set
			{
				tableList = value;
			}
			get
			{
				return tableList;
			}
		}

		/// <summary>
		/// 视图名称集合，仅部分情况下有效
		/// </summary>
		public StringCollection ViewList
		{
			set
			{
				viewList = value;
			}
			get
			{
				return viewList;
			}
		}

		/// <summary>
		/// 存储过程名称集合，仅部分情况下有效
		/// </summary>
		public StringCollection SPList
		{
			set
			{
				spList = value;
			}
			get
			{
				return spList;
			}
		}

		/// <summary>
		/// 表框架集合
		/// </summary>
		private TableSchemaCollection tables = new TableSchemaCollection();

		/// <summary>
		/// 视图框架集合
		/// </summary>
		private ViewSchemaCollection views = new ViewSchemaCollection();

		/// <summary>
		/// 存储过程框架集合
		/// </summary>
		private ProcedureSchemaCollection procedures = new ProcedureSchemaCollection();

		public DbSchema()
		{
		}
	}
}
