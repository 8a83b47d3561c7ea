/*
 * Declares a command bound to one manager's connection. Its text and parameters are set first,
 * either through chained MakeInParam and MakeParam calls or as a collection passed to a run
 * method. One of the run methods then executes it and returns an affected count, scalar, reader,
 * table, data set, row map or entities.
 */
using System;
using System.Collections;
using System.Data;

namespace NDO
{
	/// <summary>
	/// A command on a manager's connection, as Query and the entity queries drive it and as
	/// IDbManager.CreateStatement hands it to its users.
	/// </summary>
	public interface IStatement
	{
		string CommandText { get; set; }
		/// <summary>
		/// The manager whose connection, transaction, timeout and AutoClose setting the statement
		/// runs with.
		/// </summary>
		IDbManager DbManager { get; }
		bool IsPrepare { get; set; }
		IStatement MakeInParam(string parameterName, object value);
		IStatement MakeInParam(string parameterName, DbType dbType, int size, object value);
		int Update();
		object GetScalar();
		object GetScalar(string commandText);
		/// <summary>
		/// With the manager's AutoClose on, the closing of the connection is handed to this reader,
		/// so the caller must close it, for example through the manager's CloseReader.
		/// </summary>
		IDataReader GetReader();
		DataRow GetDataRow();
		DataTable GetDataTable();
		DataSet GetDataSet();
		DataSet GetDataSet(string commandText);
		bool AutoTrans { get; set; }
		IStatement MakeParam(NDOParameter parameter);
		IStatement MakeParam(string parameterName, object value, DbType dbType, int size, ParameterDirection direction);
		int Update(NDOParameter[] parameters);
		int UpdateByParams(IDictionary parameters);
		bool NonQueryBool(NDOParameter[] parameters);
		IDataReader GetReaderByParams(IDictionary parameters);
		IDataReader GetReaderByParams(NDOParameter[] parameters);
		DataTable GetDataTableByParams(IDictionary parameters);
		DataSet GetDataSet(string tableName, int startRecord, int length);
		DataView GetDataView();
		void FillDataSet(DataSet ds, string tableName);
		void FillDataTable(DataTable tb);
		Map GetRowMap();
		IList ForList(Type entityType);
		IList ForList(Type entityType, int startRecord, int length);
		object ForEntity(Type entityType);
		void FillList(IList list, Type entityType);
		void FillList(IList list, Type entityType, int startRecord, int length);
	}
}
