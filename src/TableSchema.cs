/*
 * Table schema that adds a primary key and relations to the basic table data. The constructor
 * stores a ColumnSchemaCollection in the base columns field, which Columns hides with a typed view
 * of the same field.
 */
namespace NDO
{
	/// <summary>
	/// 数据库表架构，包含表中表列的详细信息。
	/// </summary>
	public class TableSchema : BasicTableSchema
	{
		internal PrimaryKeySchema key = new PrimaryKeySchema();
		private RelationSchemaCollection relations = new RelationSchemaCollection();

		#region Members

		public TableSchema()
		{
			columns = new ColumnSchemaCollection();
		}

		#endregion

		#region Properties

		/// <summary>
		/// 表主键
		/// </summary>
		public PrimaryKeySchema Key
		{
			get
			{
				return key;
			}
		}

		/// <summary>
		/// 表关系信息集合
		/// </summary>
		public RelationSchemaCollection Relations
		{
			get
			{
				return relations;
			}
		}

		/// <summary>
		/// 表列集合
		/// </summary>
		public new ColumnSchemaCollection Columns
		{
			set
			{
				columns = value;
			}
			get
			{
				// Returns null if the base setter stored a collection of another type.
				return columns as ColumnSchemaCollection;
			}		
		}

		#endregion
	}
}
