using System.Collections.Specialized;

namespace NDO
{
	/// <summary>
	/// What a driver reads of its database's schema.
	/// </summary>
	public interface ISchemaProvider
	{
		TableSchema GetTableSchema(string tableName);
		ViewSchema GetViewSchema(string vwName);
		StringCollection GetTableList();
		StringCollection GetViewList();
		StringCollection GetSPList();
		ProcedureSchema GetSPSchema(string spName);
	}
}
