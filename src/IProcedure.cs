/*
 * Declares a stored procedure call. The parameter methods return the procedure itself, so input
 * and output parameters chain in one expression. Output values are read afterwards by name. Each
 * run method takes extra arguments as params and returns the result in the form the caller picks,
 * from an affected count to filled entities.
 */
using System;
using System.Collections;
using System.Data;

namespace NDO
{
	/// <summary>
	/// A stored procedure call, as Procedure's parameter methods hand it back for chaining.
	/// </summary>
	public interface IProcedure
	{
		IProcedure MakeInParam(string parameterName, object value);
		IProcedure MakeInParam(string parameterName, DbType dbType, int size, object value);
		IProcedure MakeParam(NDOParameter parameter);
		IProcedure MakeOutParam(string parameterName, DbType dbType, int size);
		IDictionary OutParams { get; }
		object this[string parameterName] { get; }
		object GetOutValue(string paramterName);
		int Update(params object[] ps);
		bool NonQueryBool(params object[] ps);
		IDataReader GetReader(params object[] ps);
		object GetScalar(params object[] ps);
		DataSet GetDataSet(params object[] ps);
		DataTable GetDataTable(params object[] ps);
		DataView GetDataView(params object[] ps);
		DataRow GetDataRow(params object[] ps);
		IList ForList(Type entityType, params object[] ps);
		object ForEntity(Type entityType, params object[] ps);
	}
}
