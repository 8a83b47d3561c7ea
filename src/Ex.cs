namespace NDO
{
	/// <summary>
	/// 扩展查询条件的帮助类
	/// </summary>
	/// <remarks>
	/// 这个类为查询条件提供了多种标号风格。让程序员自由选择。
	/// </remarks>
	public sealed class Ex
	{
		/// <summary>
		/// 创建一个查询列
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <returns>创建的查询列</returns>
		public static QueryColumn Column(string columnName)
		{
			// Returns a new column object on every call, so each condition that uses it can be
			// changed without affecting the others.
			return new QueryColumn(columnName);
		}

		/// <summary>
		/// 创建一个查询列
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <returns>创建的查询列</returns>
		public static QueryColumn Column(string tableName, string columnName)
		{
			return new QueryColumn(tableName, columnName);
		}

		/// <summary>
		/// 创建一个查询列
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="columnAlias">列的别名</param>
		/// <returns>创建的查询列</returns>
		public static QueryColumn Column(string tableName, string columnName, string columnAlias)
		{
			return new QueryColumn(tableName, columnName, columnAlias);
		}

		/// <summary>
		/// 使用子查询限制列的值必须在子查询结果范围内
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="selectSql">子查询语句</param>
		/// <returns>创建的条件</returns>
		public static ICriteria In(string columnName, string selectSql)
		{
			// With exactly two string arguments, C# overload resolution picks this subquery
			// overload over the params overload. A second string that is no SELECT is a value.
			if (!IsSelect(selectSql)) return new InCriteria(columnName, new object[] { selectSql });
			return new InCriteria(columnName, selectSql);
		}

		/// <summary>
		/// 使用子查询限制列的值必须在子查询结果范围内
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="selectQuery">子查询</param>
		/// <returns>创建的条件</returns>
		public static ICriteria In(string columnName, Query selectQuery)
		{
			return new InCriteria(columnName, selectQuery);
		}

		/// <summary>
		/// 使用明确给定的值限制列的值
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="values">可选值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria In(string columnName, params object[] values)
		{
			// One or two string values land on the string overloads, which hand them on as values.
			return new InCriteria(columnName, values);
		}

		/// <summary>
		/// 使用子查询限制列的值必须在子查询结果范围内
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="selectSql">子查询语句</param>
		/// <returns>创建的条件</returns>
		public static ICriteria In(string tableName, string columnName, string selectSql)
		{
			// Three string arguments bind here rather than to In(columnName, params object[]),
			// because an exact string match beats params expansion. When the third is no SELECT,
			// In("col", "a", "b") means column "col" with the values "a" and "b".
			if (!IsSelect(selectSql)) return new InCriteria(tableName, new object[] { columnName, selectSql });
			return new InCriteria(tableName, columnName, selectSql);
		}

		/// <summary>
		/// 使用子查询限制列的值必须在子查询结果范围内
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="selectQuery">子查询</param>
		/// <returns>创建的条件</returns>
		public static ICriteria In(string tableName, string columnName, Query selectQuery)
		{
			return new InCriteria(tableName, columnName, selectQuery);
		}

		/// <summary>
		/// 使用明确给定的值限制列的值
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="values">可选值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria In(string tableName, string columnName, params object[] values)
		{
			// Reached with a table name only when the values cannot bind to the string subquery
			// overload, for example when there are two or more values or a non-string value.
			return new InCriteria(tableName, columnName, values);
		}

		/// <summary>
		/// Whether a string handed to an In overload is a subquery; null stays one, as before.
		/// </summary>
		internal static bool IsSelect(string sql)
		{
			return sql == null || sql.TrimStart().StartsWith("SELECT", System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Internal because Where.And wraps each added condition with it before storing it. Outside
		/// callers chain Where.And instead.
		/// </summary>
		internal static AndCriteria And(ICriteria condition)
		{
			return new AndCriteria(condition);
		}

		/// <summary>
		/// Unlike And, this is public, so a negated condition can be built standalone and passed
		/// anywhere an ICriteria is accepted.
		/// </summary>
		public static ICriteria Not(ICriteria condition)
		{
			return new NotCriteria(condition);
		}

		/// <summary>
		/// 创建一个检查列的值是否大于某个值的条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria GreatThan(string columnName, object paramValue)
		{
			// The method name is spelled GreatThan but it maps to Op.GreaterThan. Renaming it
			// would break callers.
			return new SimpleCriteria(Op.GreaterThan, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否大于等于某个值的条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria GreaterOrEquals(string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.GreaterOrEquals, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否等于某个值的条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria Equals(string columnName, object paramValue)
		{
			// This static overload sits beside the inherited object.Equals(object, object). A call
			// whose first argument is typed string binds here; a first argument typed object binds
			// to the inherited method.
			return new SimpleCriteria(Op.Equals, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否小于等于某个值的条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria LessOrEquals(string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.LessOrEquals, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否小于某个值的条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria LessThan(string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.LessThan, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否不等于某个值的条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria NotEquals(string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.NotEquals, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否Like某个值的条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria Like(string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.Like, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否不Like某个值的条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria NotLike(string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.NotLike, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否位于2个参数之间的条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <param name="anotherParamValue">参数值</param>
		/// <returns>创建的查询条件</returns>
		public static ICriteria Between(string columnName, object paramValue, object anotherParamValue)
		{
			// The two values are passed in the given order. No code here checks that the first is
			// the lower bound.
			return new BetweenCriteria(columnName, paramValue, anotherParamValue);
		}

		public static ICriteria Or(ICriteria condition1, ICriteria condition2)
		{
			// Combines two ready-built conditions. The column-based overloads below build both
			// sides on the same column.
			return new OrCriteria(condition1, condition2);
		}

		/// <summary>
		/// 创建两个条件的Or查询条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">第1个参数值</param>
		/// <param name="anotherParamValue">第2个参数值</param>
		/// <returns>创建的查询条件</returns>
		public static ICriteria Or(string columnName, object paramValue, object anotherParamValue)
		{
			// Both values are tested against one column. The operator each side uses is decided by
			// OrCriteria.
			return new OrCriteria(columnName, paramValue, anotherParamValue);
		}

		/// <summary>
		/// 创建两个条件的Or查询条件
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="op1">第一个条件的运算符</param>
		/// <param name="paramValue">第1个参数值</param>
		/// <param name="op2">第2个条件的运算符</param>
		/// <param name="anotherParamValue">第2个参数值</param>
		/// <returns>创建的查询条件</returns>
		public static ICriteria Or(string columnName, Op op1, object paramValue, Op op2, object anotherParamValue)
		{
			// Each side gets its own operator, for example column > 10 OR column = 0.
			return new OrCriteria(columnName, op1, paramValue, op2, anotherParamValue);
		}

		/// <summary>
		/// 创建两个条件的Or查询条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">第1个参数值</param>
		/// <param name="anotherParamValue">第2个参数值</param>
		/// <returns>创建的查询条件</returns>
		public static ICriteria Or(string tableName, string columnName, object paramValue, object anotherParamValue)
		{
			// Four arguments always bind here as table, column and two values. The three-argument
			// form above has no table name.
			return new OrCriteria(tableName, columnName, paramValue, anotherParamValue);
		}

		/// <summary>
		/// 创建两个条件的Or查询条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="op1">第一个条件的运算符</param>
		/// <param name="paramValue">第1个参数值</param>
		/// <param name="op2">第2个条件的运算符</param>
		/// <param name="anotherParamValue">第2个参数值</param>
		/// <returns>创建的查询条件</returns>
		public static ICriteria Or(string tableName, string columnName, Op op1, object paramValue, Op op2, object anotherParamValue)
		{
			return new OrCriteria(tableName, columnName, op1, paramValue, op2, anotherParamValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否大于某个值的条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria GreatThan(string tableName, string columnName, object paramValue)
		{
			// Same operators as the column-only overloads, but qualified by table, so Where leaves
			// the table name as given instead of defaulting it to the main table.
			return new SimpleCriteria(Op.GreaterThan, tableName, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否大于等于某个值的条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria GreaterOrEquals(string tableName, string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.GreaterOrEquals, tableName, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否等于某个值的条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria Equals(string tableName, string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.Equals, tableName, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否小于等于某个值的条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria LessOrEquals(string tableName, string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.LessOrEquals, tableName, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否小于某个值的条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria LessThan(string tableName, string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.LessThan, tableName, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否不等于某个值的条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria NotEquals(string tableName, string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.NotEquals, tableName, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否Like某个值的条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria Like(string tableName, string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.Like, tableName, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否不Like某个值的条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <returns>创建的条件</returns>
		public static ICriteria NotLike(string tableName, string columnName, object paramValue)
		{
			return new SimpleCriteria(Op.NotLike, tableName, columnName, paramValue);
		}

		/// <summary>
		/// 创建一个检查列的值是否位于2个参数之间的条件
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="paramValue">参数值</param>
		/// <param name="anotherParamValue">参数值</param>
		/// <returns>创建的查询条件</returns>
		public static ICriteria Between(string tableName, string columnName, object paramValue, object anotherParamValue)
		{
			// Same as the column-only Between, with an explicit table name.
			return new BetweenCriteria(tableName, columnName, paramValue, anotherParamValue);
		}
	}
}
