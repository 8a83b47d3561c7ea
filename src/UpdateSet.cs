namespace NDO
{
	/// <summary>
	/// One column = value item of an UPDATE's SET list. Its parameter is named Set_column, so a
	/// WHERE on the same column keeps its own value.
	/// </summary>
	public class UpdateSet : ICriteriaBase
	{
		private Query query;
		private string columnName;
		private object paramValue;

		public UpdateSet(string tableName, string columnName, object value)
		{
			this.columnName = columnName;
			this.paramValue = value;
		}

		public Query Query
		{
			get { return query; }
			set { query = value; }
		}

		public object ParamValue
		{
			get { return paramValue; }
			set { paramValue = value; }
		}

		/// <summary>
		/// Ends with a comma, which the UPDATE builder drops after the last item.
		/// </summary>
		public string SqlString
		{
			get
			{
				string sql = query.Quote(columnName) + " = ";
				if (query.IsParamQuery)
				{
					string name = "Set_" + columnName;
					query.Params[name] = paramValue;
					sql += query.Provider.FormatParameterForSql(name);
				}
				else
				{
					sql += Values.Literal(paramValue);
				}
				return sql + ",";
			}
		}

		public override string ToString()
		{
			return SqlString;
		}
	}
}
