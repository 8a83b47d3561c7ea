namespace NDO
{
	/// <summary>
	/// 数据库视图列架构定义
	/// </summary>
	public class ViewColumnSchema : BaseColumnSchema
	{

		/// <summary>
		/// Adds nothing to BaseColumnSchema. View columns carry no key or constraint flags.
		/// </summary>
		public ViewColumnSchema()
		{

		}

	}
}
