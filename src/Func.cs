using System;

namespace NDO
{
	#region Func Class

	/// <summary>
	/// 表示聚合函数。
	/// </summary>
	/// <remarks>
	/// 你可以使用Func.Count()创建一个聚合函数。
	/// 如Func.Count("列名")。
	/// </remarks>
	public sealed class Func : AbtractCriteria
	{
		/// <summary>
		/// Set only by the four-argument constructor. The other constructors leave it null, so no
		/// AS clause is emitted.
		/// </summary>
		string alias;
		private FuncType funcType;

		public string Alias
		{
			get{ return alias;}
		}

		/// <summary>
		/// 此聚合函数的SQL表达式
		/// </summary>
		public override string SqlString
		{
			get
			{
				// An unmatched funcType leaves this empty, though an alias can still be appended.
				string retVal = "";
				switch(funcType)
				{
					case FuncType.Avg:
						// Every function emits table.column. The column-only constructor leaves
						// the table name unset when the column string has no '.'.
						retVal = "AVG(" + Quote( this.tableName ) + "." + Quote( this.columnName ) + ")";
						break;
					case FuncType.Count:
						retVal = "COUNT(" + Quote( this.tableName ) + "." + Quote( this.columnName ) + ")";
						break;
					case FuncType.Max:
						retVal = "MAX(" + Quote( this.tableName ) + "." + Quote( this.columnName ) + ")";
						break;
					case FuncType.Min:
						retVal = "MIN(" + Quote( this.tableName ) + "." + Quote( this.columnName ) + ")";
						break;
					case FuncType.Sum:
						retVal = "SUM(" + Quote( this.tableName ) + "." + Quote( this.columnName ) + ")";;
						break;
				}
				// The alias is appended unquoted and followed by a space, for example "SUM(a.b) AS
				// total ". Blank or whitespace aliases are skipped.
				if( alias != null && alias.Trim() != "" ) retVal += " AS " + alias + " ";
				return retVal;
			}
		}

		/// <summary>
		/// 返回此对象的SQL字符串表达式
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.SqlString;
		}

		/// <summary>
		/// 构造一个聚合函数
		/// </summary>
		/// <param name="funcType">聚合函数类型</param>
		/// <param name="column">得到唯一值的列名。如果包含有表名和列名，用"."分割。如"tb_Staff.LName"</param>
		private Func( FuncType funcType, string column )
		{
			this.funcType = funcType;
			// Null, empty or whitespace input raises ArgumentNullException even when the string
			// itself is not null.
			if( column == null || column.Trim() == "" ) throw new ArgumentNullException( "column" , "列不允许为空！" );
			// "tb.col" splits into table "tb" and column "col". "a.b.c" gives three parts and is
			// rejected below.
			string[] s = column.Split('.');
			if( s.Length > 2 )
			{
				throw new System.FormatException( "列的格式错误，列名中最多允许一个'.'" );
			}
			else if( s.Length == 2 )
			{
				this.tableName = s[0];
				this.columnName = s[1];
			}
			else
			{
				this.columnName = s[0];
			}
		}

		/// <summary>
		/// 构造一个聚合函数
		/// </summary>
		/// <param name="funcType">聚合函数类型</param>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		private Func( FuncType funcType , string tableName , string column )
		{
			// Unlike the single-string constructor, this one does no validation and does not split
			// on '.'.
			this.funcType = funcType;
			this.tableName = tableName;
			this.columnName = column;
		}

		/// <summary>
		/// 构造一个聚合函数
		/// </summary>
		/// <param name="funcType">聚合函数类型</param>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <param name="alias">列的别名</param>
		private Func( FuncType funcType , string tableName , string column , string alias )
		{
			this.funcType = funcType;
			this.tableName = tableName;
			this.columnName = column;
			this.alias = alias;
		}

		/// <summary>
		/// 创建一个计算列值总数的SQL聚合函数
		/// </summary>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Count(string column)
		{
			return new Func(FuncType.Count,column);
		}

		/// <summary>
		/// 创建一个计算列值和的SQL聚合函数
		/// </summary>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Sum(string column)
		{
			return new Func(FuncType.Sum,column);
		}

		/// <summary>
		/// 创建一个计算列值平均数的SQL聚合函数
		/// </summary>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Avg(string column)
		{
			return new Func(FuncType.Avg,column);
		}

		/// <summary>
		/// 创建一个计算列值最小值的SQL聚合函数
		/// </summary>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Min(string column)
		{
			return new Func(FuncType.Min,column);
		}

		/// <summary>
		/// 创建一个计算列值最大值的SQL聚合函数
		/// </summary>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Max(string column)
		{
			return new Func(FuncType.Max,column);
		}

		/// <summary>
		/// 创建一个计算列值总数的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Count(string tableName, string column)
		{
			return new Func(FuncType.Count,tableName,column);
		}

		/// <summary>
		/// 创建一个计算列值和的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Sum(string tableName, string column)
		{
			return new Func(FuncType.Sum,tableName,column);
		}

		/// <summary>
		/// 创建一个计算列值平均数的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Avg(string tableName, string column)
		{
			return new Func(FuncType.Avg,tableName,column);
		}

		/// <summary>
		/// 创建一个计算列值最小值的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Min(string tableName, string column)
		{
			return new Func(FuncType.Min,tableName,column);
		}

		/// <summary>
		/// 创建一个计算列值最大值的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Max(string tableName, string column)
		{
			return new Func(FuncType.Max,tableName,column);
		}

		/// <summary>
		/// 创建一个计算列值总数的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <param name="alias">列的别名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Count(string tableName, string column, string alias)
		{
			return new Func(FuncType.Count,tableName,column,alias);
		}

		/// <summary>
		/// 创建一个计算列值和的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <param name="alias">列的别名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Sum(string tableName, string column, string alias)
		{
			return new Func(FuncType.Sum,tableName,column,alias);
		}

		/// <summary>
		/// 创建一个计算列值平均数的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <param name="alias">列的别名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Avg(string tableName, string column, string alias)
		{
			return new Func(FuncType.Avg,tableName,column,alias);
		}

		/// <summary>
		/// 创建一个计算列值最小值的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <param name="alias">列的别名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Min(string tableName, string column, string alias)
		{
			return new Func(FuncType.Min,tableName,column,alias);
		}

		/// <summary>
		/// 创建一个计算列值最大值的SQL聚合函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="column">列名</param>
		/// <param name="alias">列的别名</param>
		/// <returns>返回聚合函数</returns>
		public static Func Max(string tableName, string column, string alias)
		{
			return new Func(FuncType.Max,tableName,column,alias);
		}

		/// <summary>
		/// 克隆一个函数备份
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// Uses the four-argument constructor so the alias survives, and skips the
			// single-string constructor's validation and splitting.
			return new Func( funcType , tableName , columnName , alias );
		}
	}
	#endregion
}
