/*
 * Holds one joined table of a query and renders its JOIN clause. The join-type properties and As
 * set state and return the same Join for chaining. On quotes both columns through the owning query
 * and hands that query back, so Query must be set before On or SqlString runs.
 */
using System;

namespace NDO
{
	/// <summary>
	/// A joined table of a query: q.InnerJoin("dept").On("emp.dept_id", "dept.id").
	/// </summary>
	public class Join
	{
		private Query query;
		private string table;
		internal string alias;
		private string joinType = "INNER JOIN";
		private string onSql;

		public Join(string table)
		{
			this.table = table;
		}

		public Join InnerJoin
		{
			get { joinType = "INNER JOIN"; return this; }
		}

		public Join FullJoin
		{
			get { joinType = "FULL JOIN"; return this; }
		}

		public Join LeftJoin
		{
			get { joinType = "LEFT JOIN"; return this; }
		}

		public Join RightJoin
		{
			get { joinType = "RIGHT JOIN"; return this; }
		}

		public Query Query
		{
			get { return query; }
			set { query = value; }
		}

		public string Table
		{
			get { return table; }
		}

		public Join As(string alias)
		{
			this.alias = alias;
			return this;
		}

		/// <summary>
		/// Joins on column1 = column2, each a column or table.column, and returns the query.
		/// </summary>
		public Query On(string column1, string column2)
		{
			// For "emp.dept_id" and "dept.id", each dot-separated part is quoted by the query and
			// the two columns are joined by " = ".
			onSql = QuoteColumn(column1) + " = " + QuoteColumn(column2);
			return query;
		}

		private string QuoteColumn(string column)
		{
			string[] parts = column.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = query.Quote(parts[i]);
			}
			return string.Join(".", parts);
		}

		public string SqlString
		{
			get
			{
				if (onSql == null)
				{
					// A join without an ON condition cannot render, so SqlString throws instead of
					// producing a bare JOIN.
					throw new FormatException(joinType + " " + table + " has no ON condition.");
				}
				string sql = joinType + " " + query.Quote(table);
				// A blank alias is ignored, and a set alias is written unquoted.
				if (alias != null && alias.Trim() != "")
				{
					sql += " " + alias;
				}
				return sql + " ON " + onSql;
			}
		}

		public override string ToString()
		{
			return SqlString;
		}
	}
}
