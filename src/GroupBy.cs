namespace NDO
{
	#region GroupBy Class

	/// <summary>
	/// 此类表示SQL Group By 语句。如: GROUP BY ColumnName1[,…]
	/// </summary>
	public class GroupBy : ICriteriaBase
	{

		/// <summary>
		/// 用来存储创建的Group By条件的SQL表达式
		/// </summary>
		private string sqlString = "";

		/// <summary>
		/// 构造方法
		/// </summary>
		public GroupBy(params string [] columns)
		{
			// Init runs only here, on a fresh object, so sqlString is always empty at this point
			// and the append branch is not reached from this constructor.
			Init(columns);
		}

		private void Init(params string [] columns)
		{
			// A null or empty column list leaves sqlString empty, so no GROUP BY clause is
			// emitted.
			if(columns!=null && columns.Length > 0)
			{
				string g = "";
				// Column names are joined as given, with no quoting or table prefix.
				g = string.Join( "," , columns );
				if( sqlString.IndexOf( "GROUP BY" ) != -1 )
				{
					sqlString += ", " + g;
				}
				else
				{
					sqlString = " GROUP BY " + g;
				}
			}
		}

		/// <summary>
		/// 返回构造的查询条件的字符连接
		/// </summary>
		public string SqlString
		{
			get
			{
				return sqlString;
			}
		}


		/// <summary>
		/// 获取此类表示的Group By子查询语句。如: GROUP BY ColumnName1[,…]
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return sqlString;
		}
	}
	#endregion
}
