/*
 * Single comparisons of one column with one value, plus a BETWEEN form with two values. SqlString
 * builds the column with PrepareColumn, then does one of two things. It either inlines the value,
 * quoted or bare, or, in a parameter query, writes a parameter placeholder and adds the prepared
 * value to query.Params. So each read of SqlString in a parameter query adds entries to Params.
 */
namespace NDO
{
	using System;

	/// <summary>
	/// SimpleCriteria 的摘要说明。
	/// </summary>
	internal class SimpleCriteria : AbtractCriteria
	{

		protected Op op;
		protected object paramValue;

		protected internal SimpleCriteria()
		{
		}
		
		/// <summary>
		/// Takes table and column as given, without the blank check or dot splitting of the other
		/// constructor.
		/// </summary>
		protected internal SimpleCriteria(Op op, string tableName, string columnName, object paramValue)
		{
			this.op = op;
			this.tableName = tableName;
			this.columnName = columnName;
			this.paramValue = paramValue;
		}

		protected internal SimpleCriteria(Op op, string columnName, object paramValue)
		{
			this.op = op;
			this.columnName = columnName;

			if(columnName == null || columnName.Trim() == "")
			{
				throw new ArgumentNullException("columnName","列不允许为空！");
			}

			string[] tabCol = columnName.Split(new char[]{'.'});

			if(tabCol.Length > 2)
			{
				throw new FormatException("列的格式错误，列名中最多允许一个'.'");
			}

			if(tabCol.Length == 2)
			{
				tableName = tabCol[0];
				this.columnName = tabCol[1];
			}
			else
			{
				this.columnName = tabCol [0];
			}

			this.paramValue = paramValue;
		}

		#region Properties

		public override string SqlString
		{
			get
			{
				//assemble the SQL query
				string sqlQuery = PrepareColumn()+ " " + this.GetComparisonOperator(op);
				if(this.query.IsParamQuery)
				{
					string pname = this.columnName;
					// Parameter base names follow the column, prefixed by the table in multi-table
					// queries: table u and column age give "u_age". Under an Or parent whose name
					// is already in Params it becomes "u_age_OR", and NewParamName produces the
					// final name from that.
					if(!this.query.IsSingleTableQuery) pname = this.tableName + "_" +pname;
					if(this.ParentType == LogicType.Or && query.Params.Contains (pname))
					{
						pname += "_OR";
					}
					pname = query.NewParamName(pname);
					sqlQuery += this.FormateParameterForSql(pname);

					// The stored value goes through PrepareValue, so it is lower-cased when
					// IgnoreCase is set, matching the LOWER column.
					query.Params.Add(pname, PrepareValue(paramValue));
				}
				else
					sqlQuery = AppendVal(ref sqlQuery,paramValue);
				return sqlQuery;
			}
		}

		public Op Op
		{
			get{return op;}
			set{op = value;}
		}

		public object ParameterValue
		{
			get{return paramValue;}
			set{paramValue = value;}
		}

		#endregion
		#region Methods

		public override object Clone ()
		{
			SimpleCriteria sc = new SimpleCriteria();
			sc.TableName = this.tableName;
			sc.columnName = this.columnName;
			sc.op = this.op;
			sc.paramValue = this.paramValue;
			sc.query = this.query;
			return sc;
		}

		#endregion
	}

	internal class BetweenCriteria : SimpleCriteria
	{
		#region Constructors

		protected internal BetweenCriteria(string columnName, object paramValue, object anotherParamValue)
			: base(Op.Between,columnName,paramValue)
		{
			this.anotherParamValue = anotherParamValue;
		}

		protected internal BetweenCriteria(string tableName, string columnName, 
			object paramValue, object anotherParamValue)
			: base(Op.Between,tableName,columnName,paramValue)
		{
			this.anotherParamValue = anotherParamValue;
		}

		#endregion
		#region Properties

		public override string SqlString
		{
			get
			{
				//assemble the SQL query
				string sqlQuery = "(" + PrepareColumn () + "  BETWEEN ";

				object paraDot = PrepareValue(paramValue);
				object paraAnoDot = PrepareValue(anotherParamValue);

				if(this.Query.IsParamQuery)
				{
					if(!query.IsSingleTableQuery)
					{
						// High-bound names add "_Another_": table u and column age give u_age and
						// u_Another_age, or age and _Another_age in a single-table query. Each
						// name is passed through NewParamName.
						string low = query.NewParamName(this.tableName + "_" + this.columnName), high = query.NewParamName(this.tableName + "_Another_" + this.columnName);
						sqlQuery += this.Query.Provider.FormatParameterForSql(low) + " AND "
							+ this.Query.Provider.FormatParameterForSql(high);
						query.Params.Add(low,paraDot);
						query.Params.Add(high,paraAnoDot);
					}
					else
					{
						string low = query.NewParamName(this.columnName), high = query.NewParamName("_Another_" + this.columnName);
						sqlQuery += this.Query.Provider.FormatParameterForSql(low) + " AND "
							+ this.Query.Provider.FormatParameterForSql(high);
						query.Params.Add(low,paraDot);
						query.Params.Add(high,paraAnoDot);
					}
				}
				else
				{
					// AppendVal applies PrepareValue itself, so the raw values are passed here;
					// for example, 1 and 10 give "(col  BETWEEN 1 AND 10)".
					sqlQuery = AppendVal(ref sqlQuery,paramValue) + " AND ";
					AppendVal(ref sqlQuery, anotherParamValue);
				}

				sqlQuery += ")";
				return sqlQuery;
			}
		}

		public object AnotherParamValue
		{
			get{return anotherParamValue;}
			set{anotherParamValue = value;}
		}

		#endregion

		#region Methods

		public override object Clone ()
		{
			return new BetweenCriteria(
				tableName,columnName,paramValue,anotherParamValue	);
		}

		#endregion

		#region Fields
		//the other value passed in
		//if the operator is Between That is the upper limit
		private object anotherParamValue;
		#endregion
	}

}
