/*
 * View schema whose constructor fills the base columns field with a ViewColumnSchemaCollection,
 * exposed through the typed Columns property that hides the base one.
 */
namespace NDO
{
	/// <summary>
	/// 数据库视图架构，包含视图中列的详细信息
	/// </summary>
	public class ViewSchema : BasicTableSchema
	{

		#region Members

		public ViewSchema()
		{
			columns = new ViewColumnSchemaCollection();
		}
		#endregion

		#region Properties

		/// <summary>
		/// 视图列的集合
		/// </summary>
		public new ViewColumnSchemaCollection Columns
		{
			set
			{
				columns = value;
			}
			get
			{
				return columns as ViewColumnSchemaCollection;
			}		
		}

		#endregion

	}
}
