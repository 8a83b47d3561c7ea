/*
 * Builds a SQL CASE expression over one column through a fluent chain. SelectCase.When creates a
 * CaseWhen and its Then creates a CaseThen, which either continues with another When or ends with
 * Else; CaseElse.End returns the SelectCase. All links share the SelectCase's StringBuilder.
 * GenerateSqlString, run once Query is set, writes the column, resolves the column schema, then
 * walks the chain from the first CaseWhen, each Parse appending its part and calling the next. It
 * caches the result.
 */
namespace NDO
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Text;

	/// <summary>
	/// 条件编辑器
	/// </summary>
	public class SelectCase
	{
		protected  Query query;
		protected string tableName;
		protected string columnName;
		protected bool isIgnoreCase = false;

		/// <summary>
		/// Seeded with "CASE " and only ever appended to. The cached sqlString keeps a second
		/// GenerateSqlString call from writing it again.
		/// </summary>
		protected internal StringBuilder sb = new StringBuilder("CASE ");
		
		private string sqlString;
		private string alias;
		internal BaseColumnSchema col;
		
		/// <summary>
		/// Head of the chain, and each When call on this object replaces it.
		/// </summary>
		private CaseWhen when = null;
		

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="column">列名</param>
		public SelectCase(string column)
		{
			if(column == null || column.Trim() == "")
			{
				throw new ArgumentNullException("column","列不允许为空！");
			}

			string[] tabCol = column.Split(new char[]{'.'});

			if(tabCol.Length > 2)
			{
				throw new FormatException("列的格式错误，列名中最多允许一个'.'");
			}

			if(tabCol.Length == 2)
			{
				tableName = tabCol[0];
				columnName = tabCol[1];
			}
			else
			{
				columnName = tabCol [0];
			}
		}
				
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		internal SelectCase(string tableName, string column):this(column)
		{
			if(tableName == null || tableName.Trim() == "")
			{
				throw new ArgumentNullException("tableName","表名不允许为空！");
			}

			this.tableName = tableName;
		}

		#region Properties
		/// <summary>
		/// 与OBDQue管理的Query
		/// </summary>
		public  Query Query
		{
			get{return query;}
			set{query = value;}
		}

		public  string TableName
		{
			get{return tableName;}
			set{tableName = value;}
		}

		/// <summary>
		/// 别名
		/// </summary>
		/// <param name="alias"></param>
		/// <returns></returns>
		public  SelectCase As(string alias)
		{
			this.alias = alias;
			return this;
		}

		/// <summary>
		/// 列名
		/// </summary>
		public string ColumnName
		{
			get { return columnName; }
			set
			{
				if(value == null || value.Trim() == "")
				{
					throw new ArgumentNullException("column","列不允许为空！");
				}

				string[] tabCol = value.Split(new char[]{'.'});

				if(tabCol.Length > 2)
				{
					throw new FormatException("列的格式错误，列名中最多允许一个'.'");
				}
				// A dotted value sets both names, while a plain one sets only the column and
				// leaves the table as it was.
				columnName = tabCol [0];
				if(tabCol.Length == 2)
				{
					tableName = tabCol [0];
					columnName = tabCol [1];
				}
			}
		}

		#endregion

		#region Methods
		public SelectCase IgnoreCase()
		{
			isIgnoreCase = true;
			return this;
		}

		public CaseWhen When(object con)
		{
			if(con == null)
				throw new NotFoundException("WHEN 的条件不能为空！");

			when = new CaseWhen(this,con);

			return when;
		}

		/// <summary>
		/// 生成器列架构
		/// </summary>
		private void PrepareColuumnSchema()
		{
			// Picks the table schema in order. No table name means the query's table. A name equal
			// to the main table or the table schema's name means that schema. Otherwise the first
			// join whose table or alias matches is loaded through the driver. No match throws, and
			// so does a column name the schema lacks.
			BasicTableSchema ts = null;
			if(tableName == null || tableName.Trim() == "")
			{
				ts = query.table as BasicTableSchema;
			}
			else
			{
				if(tableName == query.MainTable || tableName == query.Table.Name)
				{
					ts = query.Table as BasicTableSchema;
				}
				else
				{
					foreach(Join j in query.Joins)
					{
						if(tableName == j.Table || tableName == j.alias)
						{
							try
							{
								ts = query.driver.GetTableSchema(j.Table) as BasicTableSchema;
							}
							catch
							{
								throw new Exception("join 关联的表名" + j.Table + "不正确");
							}
							break;
						}
					}
				}
			}
			if(ts == null)
			{
				throw new Exception("case 条件中关联的表名" + tableName + "不正确");
			}
			col = ts.Columns[columnName] as BaseColumnSchema;
			if(col == null)
			{
				throw new Exception("case 条件中关联的列名" + columnName + "不正确");
			}
		}
        		
		public string GenerateSqlString()
		{
			if(sqlString == null || sqlString.Trim() == "")
			{
				if(isIgnoreCase)
				{
					sb.Append("LOWER(");
				}
				// A column without a table belongs to the query's main table.
				if(tableName == null || tableName.Trim() == "") tableName = query.MainTable;
                   				
				// Example: table t, column name, ignore case and a multi-table query give "CASE
				// LOWER(" + quoted t + "." + quoted name + ")".
				if(!query.IsSingleTableQuery)
				{
					sb.Append(query.Quote(tableName)).Append(".").Append(query.Quote(columnName));
				}
				else
				{
					sb.Append(query.Quote(columnName));
				}

				if(isIgnoreCase) sb.Append (")");
				
				// The column schema must be resolved before the chain parses, because
				// CaseWhen.Parse picks its quoting from col.DbType.
				PrepareColuumnSchema();
				when.Parse();
                
				if(alias != null && alias.Trim() != "")
				{
					// Follows the "END " written by CaseElse, giving "END AS alias".
					sb.Append("AS ").Append(alias);
				}
				sqlString = sb.ToString();
			}
			return sqlString;
		}

		public override string ToString()
		{
			return GenerateSqlString();
		}
		#endregion
	}

	public class CaseWhen
	{
		private SelectCase cs = null;

		internal object con = null;

		protected internal CaseThen then = null;

		public CaseWhen(SelectCase cs, object con)
		{
			this.cs = cs;
			this.con = con;
		}

		public CaseThen Then(object val)
		{
			then = new CaseThen(cs,val);
			return then;
		}

		internal void Parse()
		{
			cs.sb.Append(Cons.NewLineTab2).Append("WHEN ");
			// String, date, time and Guid columns get the WHEN value single-quoted with inner
			// quotes doubled, so O'Brien becomes 'O''Brien'. Other types write the value's
			// ToString as it is.
			switch(cs.col.DbType)
			{
				case DbType.AnsiString:
				case DbType.AnsiStringFixedLength:
				case DbType.String:
				case DbType.StringFixedLength:
				case DbType.Date:
				case DbType.DateTime:
				case DbType.Time:
				case DbType.DateTime2:
				case DbType.DateTimeOffset:
				case DbType.Guid:
					cs.sb.Append("'").Append(con.ToString().Replace("'", "''")).Append("'");
					break;
				default:
					cs.sb.Append(con.ToString());
					break;
			}
			then.Parse();
		}
	}

	public class CaseThen
	{
		internal object val = null;
		private SelectCase cs = null;

		protected internal CaseWhen when = null;
		
		protected internal CaseElse caseElse = null;

		public CaseThen(SelectCase cs, object val)
		{
			this.cs = cs;
			this.val = val;
		}
		public CaseWhen When(object con)
		{
			if(con == null)
				throw new NotFoundException("WHEN 的条件不能为空！");

			when = new CaseWhen(cs,con);

			return when;
		}
		public CaseElse Else(object val)
		{
			if(val == null)
				throw new NotFoundException("else 的值不能为空！");

			caseElse = new CaseElse(cs,val);

			return caseElse;
		}
		
		internal void Parse()
		{
			// Every THEN must be followed by a When or an Else, so a chain that stops after Then
			// fails here at generation time. If both were set, the When wins.
			if(when == null && caseElse == null)
				throw new FormatException("至少需要一个WHEN 或ELSE！");
			// THEN and ELSE values are written by their own type, WHEN values by the column's.
			cs.sb.Append(" THEN ").Append(Values.Literal(val));

			if(when != null)
				when.Parse();
			else
				caseElse.Parse();
		}
	}

	public class CaseElse
	{
		internal object val = null;
		private SelectCase cs = null;
		public CaseElse(SelectCase cs, object val)
		{
			this.cs = cs;
			this.val = val;
		}

		public SelectCase End()
		{
			return cs;
		}
		
		internal void Parse()
		{
			// Closes the expression, and nothing after the ELSE is parsed.
			cs.sb.Append(Cons.NewLineTab2);
			cs.sb.Append("ELSE ").Append(Values.Literal(val));
			cs.sb.Append(Cons.NewLineTab2).Append("END ");
		}
	}

}
