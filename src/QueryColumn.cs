using System;

namespace NDO
{
	/// <summary>
	/// A column of a select list: [table.]column with an optional alias.
	/// </summary>
	public class QueryColumn
	{
		private Query query;
		private string tableName;
		private string columnName;
		private string columnAlias;

		/// <param name="column">a column name, or table.column</param>
		public QueryColumn(string column)
		{
			if (column == null || column.Trim() == "")
			{
				throw new ArgumentNullException("column");
			}
			string[] tabCol = column.Split('.');
			if (tabCol.Length > 2)
			{
				throw new FormatException(column);
			}
			if (tabCol.Length == 2)
			{
				tableName = tabCol[0];
			}
			columnName = tabCol[tabCol.Length - 1];
		}

		public QueryColumn(string tableName, string column) : this(column)
		{
			this.tableName = tableName;
		}

		public QueryColumn(string tableName, string column, string columnAlias) : this(tableName, column)
		{
			this.columnAlias = columnAlias;
		}

		public Query Query
		{
			get { return query; }
			set { query = value; }
		}

		public string TableName
		{
			get { return tableName; }
			set { tableName = value; }
		}

		public string ColumnAlias
		{
			get { return columnAlias; }
			set { columnAlias = value; }
		}

		/// <summary>
		/// The quoted column, qualified by its table only when the query has joins, as the
		/// criteria do, then " AS alias" when an alias is set.
		/// </summary>
		public string SqlString
		{
			get
			{
				string col = query.Quote(columnName);
				if (!query.IsSingleTableQuery && tableName != null && tableName.Trim() != "")
				{
					col = query.Quote(tableName) + "." + col;
				}
				if (columnAlias != null && columnAlias.Trim() != "")
				{
					col += " AS " + columnAlias;
				}
				return col;
			}
		}

		public static explicit operator string(QueryColumn column)
		{
			return column.SqlString;
		}

		public override string ToString()
		{
			return SqlString;
		}
	}
}
