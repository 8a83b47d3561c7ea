using System.Data;

namespace NDO
{
	/// <summary>
	/// A command on a manager's connection, as Query and the entity queries drive it.
	/// </summary>
	public interface IStatement
	{
		string CommandText { get; set; }
		IDbManager DbManager { get; }
		bool IsPrepare { get; set; }
		IStatement MakeInParam(string parameterName, object value);
		IStatement MakeInParam(string parameterName, DbType dbType, int size, object value);
		int Update();
		object GetScalar();
		object GetScalar(string commandText);
		IDataReader GetReader();
		DataRow GetDataRow();
		DataTable GetDataTable();
		DataSet GetDataSet();
		DataSet GetDataSet(string commandText);
	}
}
