/*
 * Shared base for criteria that render to SQL text. Subclasses supply SqlString, and the helpers
 * here build the column side and the value side. Every helper reads the query field: its Provider
 * quotes names and formats parameters, and its IsSingleTableQuery decides whether a column gets a
 * table prefix. So query must be set before any SQL is built. IgnoreCase lowers both sides
 * together: PrepareColumn wraps the column in LOWER and PrepareValue lower-cases the value.
 */
namespace NDO
{
	using System;

	/// <summary>
	/// 数据库操作调节器基类
	/// </summary>
	public abstract class AbtractCriteria : ICriteria
	{
		protected Query query;
		protected string tableName;
		protected string columnName;
		/// <summary>
		/// Defaults to And. LogicCriteria overwrites it on the criterion it wraps, and
		/// SimpleCriteria reads it when naming parameters.
		/// </summary>
		protected LogicType parentType = LogicType.And;
		protected bool isIgnoreCase = false;

		public abstract string SqlString { get;}
		public abstract object Clone ();

		public override string ToString ()
		{
			return SqlString;
		}

		protected virtual string GetComparisonOperator (Op comp)
		{
			// Equals, and any operator not listed here (Between among them), falls through to " =
			// ". BetweenCriteria writes its own BETWEEN text.
			string ops = " = ";

			switch (comp)
			{
				case Op.GreaterThan:
					ops = " > ";
					break;
				case Op.GreaterOrEquals:
					ops = " >= ";
					break;
				case Op.LessThan:
					ops = " < ";
					break;
				case Op.LessOrEquals:
					ops = " <= ";
					break;
				case Op.Like:
					ops = " LIKE ";
					break;
				case Op.NotEquals:
					ops = " <> ";
					break;
				case Op.NotLike:
					ops = " NOT LIKE ";
					break;
			}
			return ops;
		}

		protected string PrepareColumn ()
		{
			string col = Quote(columnName);
			if(!query.IsSingleTableQuery)
				col = Quote(tableName) + "." + col;
			if (isIgnoreCase)
				col = "LOWER(" + col + ")";

			return col;
		}

		protected object PrepareValue (object val)
		{
			if (val == null)
				return null;
			if (isIgnoreCase)
				return val.ToString().ToLower();
			else
				return val;
		}

		protected string AppendVal (ref string str, object val)
		{
			// A null value appends nothing and returns str as it was.
			if (val == null)
			{
				return str;
			}
			object v = this.PrepareValue(val);
			// Only boxed numeric types are written bare, in invariant culture, so 3.5 stays 3.5 in
			// any locale. Everything else, including the string "12", is single-quoted with inner
			// quotes doubled, so it's becomes 'it''s'.
			if (IsNumeric(v))
				str += Convert.ToString (v, System.Globalization.CultureInfo.InvariantCulture);
			else
				str += "'" + v.ToString ().Replace("'", "''") + "'";
			return str;
		}

		internal static bool IsNumeric (object v)
		{
			return v is sbyte || v is byte || v is short || v is ushort
				|| v is int || v is uint || v is long || v is ulong
				|| v is float || v is double || v is decimal;
		}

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

		public  string ColumnName
		{
			get{return columnName;}
			set{columnName = value;}
		}

		public string FullNameNoWithAlias
		{
			get{return tableName + "." + columnName;}
		}

		public string Quote(string name)
		{
			return query.Provider.Quote(name);
		}

		public LogicType ParentType
		{
			get{return parentType;}
			set{parentType = value;}
		}

		public string FormateParameterForSql (string paraName)
		{
			return query.Provider.FormatParameterForSql(paraName);
		}

		public void IgnoreCase ()
		{
			isIgnoreCase = true;
		}
	}
}
