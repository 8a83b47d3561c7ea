using System;
using System.Data;
using NDO.Common;

namespace NDO
{
	/// <summary>
	/// 此类表示SQL Where 语句。
	/// </summary>
	/// <remarks>
	/// 使用此类可以构造更复杂的查询条件。
	/// 例如: Where condition = new Where(query, criteria ).And(...).Not(...)。
	/// </remarks>
	public class Where
	{
		/// <summary>
		/// 制表符
		/// </summary>
		private const string Tab = "\t";

		#region 私有成员变量
		/// <summary>
		/// 查询对象
		/// </summary>
		protected Query query;

		/// <summary>
		/// 创建的本次查询条件
		/// </summary>
		internal ICriteria Criteria;

		/// <summary>
		/// 此类中存储的所有条件
		/// </summary>
		private CriteriaCollection criterias = new CriteriaCollection();
		#endregion

		/// <summary>
		/// Where类的构造函数
		/// </summary>
		/// <param name="query">Query对象</param>
		/// <param name="criteria">创建的查询条件</param>
		public Where(Query query, ICriteria criteria)
		{
			// Every condition needs the query for its main table and its SQL context, so both
			// arguments are mandatory.
			if( query == null ) throw new ArgumentNullException( "query" );
			if( criteria == null ) throw new ArgumentNullException( "criteria" );
			this.query = query;
			this.Criteria = criteria;
			// The passed criterion is modified in place: its Query is set, and a blank TableName
			// is defaulted. A criterion shared with another Where is therefore changed too.
			this.Criteria.Query = query;
			// A blank table name defaults to the query's main table. An explicit table name is
			// kept.
			if( criteria.TableName == null || criteria.TableName.Trim() == "" )
				criteria.TableName = query.MainTable;
		}

		/// <summary>
		/// 获取在查询语句中的所有条件
		/// </summary>
		public CriteriaCollection Criterias
		{
			get
			{
				return this.criterias;
			}
		}

		/// <summary>
		/// 使用 And 方式创建一个等于("=")的查询条件
		/// </summary>
		/// <param name="columnName">limit的 colunm 名称</param>
		/// <param name="value">limit的 colunm value</param>
		/// <returns>当前对象引用</returns>
		public Where And( string columnName, object value )
		{
			return And( new SimpleCriteria( Op.Equals, columnName, value ) );
		}

		/// <summary>
		/// 使用 And 方式创建一个运算条件
		/// </summary>
		/// <param name="columnName">limit的 colunm 名称</param>
		/// <param name="op">运算符</param>
		/// <param name="value">limit的 colunm value</param>
		/// <returns>当前对象引用</returns>
		public Where And( string columnName, Op op, object value )
		{
			return And( new SimpleCriteria( op, columnName, value ) );
		}

		/// <summary>
		/// 使用 And 方式创建一个查询条件
		/// </summary>
		/// <param name="condition">创建的查询条件</param>
		/// <returns>当前对象引用</returns>
		public Where And( ICriteria condition )
		{
			// The same in-place defaulting as the constructor. It must happen before wrapping, so
			// the inner condition carries the table name.
			if( condition.TableName == null || condition.TableName.Trim() == "" )
				condition.TableName = this.query.MainTable;
			// The condition is bound to this Where's query, replacing any earlier binding.
			condition.Query = query;
			// Added conditions are rendered after the primary Criteria, in the order they were
			// added.
			criterias.Add( Ex.And( condition ) );
			return this;
		}

		/// <summary>
		/// 使用 Not 方式创建一个查询条件
		/// </summary>
		/// <param name="condition">创建的查询条件</param>
		/// <returns>当前对象引用</returns>
		public Where Not( ICriteria condition )
		{			
			if( condition.TableName == null || condition.TableName.Trim() == "" )
				condition.TableName = this.query.MainTable;
			condition.Query = query;
			// Stored alongside And conditions, in the same ordered list, so the order of calls
			// decides the order in the SQL. It is joined with AND, as the And conditions are.
			criterias.Add( Ex.And( Ex.Not( condition ) ) );
			return this;
		}

		/// <summary>
		/// 此查询条件的SQL表达式
		/// </summary>
		public string SqlString
		{
			get
			{
				// The primary condition comes first, with no connective of its own.
				string SQL = this.Criteria.SqlString;

				//循环给出所有条件的SQL表达式	
				foreach( ICriteria c in criterias )
				{
					// Only a newline and a tab are inserted between conditions, so each added
					// condition's SqlString must carry its own AND/NOT wording.
					SQL += Environment.NewLine + Tab + c.SqlString;
				}

				return SQL;
			}
		}

		/// <summary>
		/// SqlString
		/// </summary>
		public override string ToString()
		{
			return this.SqlString;
		}

		/// <summary>
		/// 返回当前上下文对象的一个单限值,距行和列中的第一个字段的第一行查询的设置。
		/// </summary>
		/// <returns></returns>
		public object GetScalar()
		{
			// The constructor rejects a null query, but the field is protected, so a subclass can
			// still clear it. This guard and the ones below return null or -1 in that case.
			if( query == null ) return null;
			// Each execution method first attaches this Where to the query and then runs the
			// query, so executing from either object gives the same result.
			return query.Where( this ).GetScalar();
		}

		/// <summary>
		/// 创建、配置并执行dbhelper对象来从一个数据库的结果集中检索数据,然后重置dbhelper对象。
		/// </summary>
		/// <returns>可以查询数据结果的新的IDataReader对象</returns>
		public IDataReader GetReader()
		{
			if( query == null ) return null;
			return query.Where(this).GetReader();
		}

		/// <summary>
		/// 创建、配置并执行dbhelper来获得第一行的DataRow列值。
		/// </summary>
		/// <returns>用包含值的第一DataRow填充的DataRow。</returns>
		public DataRow GetDataRow()
		{
			if( query == null ) return null;
			return query.Where(this).GetDataRow();
		}

		/// <summary>
		/// 创建、配置并执行dbhelper来获得结果中的数据行的DataTable。
		/// </summary>
		/// <returns>包含结果中数据的行的DataTable。</returns>
		public DataTable GetDataTable()
		{
			if( query == null ) return null;
			return query.Where(this).GetDataTable();
		}

		/// <summary>
		/// 创建、配置并执行dbhelper来获得一个包含结果中数据为一个DataSet中的一个表
		/// </summary>
		/// <returns>包含查询结果中的数据行的DataSet。</returns>
		public DataSet GetDataSet()
		{
			if( query == null ) return null;
			return query.Where( this ).GetDataSet();
		}

		/// <summary>
		/// 创建、配置并执行dbhelper对象来从一个数据库的结果集中检索数据,然后重置dbhelper对象。
		/// </summary>
		/// <param name="currentPageIndex">当前页号</param>
		/// <param name="pageSize">每页包含的记录数</param>
		/// <returns>可以查询数据结果的新的IDataReader对象</returns>
		public IDataReader GetReader(int currentPageIndex, int pageSize)
		{
			if( query == null ) return null;
			// Page index and size are passed on unchanged. Their base and valid range are decided
			// by the query.
			return query.Where(this).GetReader(currentPageIndex, pageSize);
		}

		/// <summary>
		/// 创建、配置并执行dbhelper来获得一个包含结果中数据为一个DataSet中的一个表
		/// </summary>
		/// <param name="currentPageIndex">当前页号</param>
		/// <param name="pageSize">每页包含的记录数</param>
		/// <returns>包含查询结果中的数据行的DataSet。</returns>
		public DataSet GetDataSet(int currentPageIndex, int pageSize)
		{
			if( query == null ) return null;
			return query.Where( this ).GetDataSet( currentPageIndex, pageSize );
		}

		/// <summary>
		/// 创建、配置并执行dbhelper来获插入一条新记录。
		/// </summary>
		/// <returns>执行成功时返回所影响的行数，否则返回 -1 。</returns>
		/// <remarks>
		/// 注意
		/// 在使用 Insert 前先调用 Select 和 Limit 方法指定要操作的表和列。
		/// 否则要操作的表将使用默认值。
		/// </remarks>
		public int Insert()
		{
			// -1 is returned here only when there is no query; otherwise the query's result is
			// returned as is.
			if( query == null ) return -1;
			return query.Where( this ).Insert();
		}

		/// <summary>
		/// 创建、配置并执行dbhelper来删除满足查询条件的记录。
		/// </summary>
		/// <returns>执行成功时返回所影响的行数，否则返回 -1 。</returns>
		/// <remarks>
		/// 注意
		/// 在使用 Delete 前先调用 Select 和 Limit 方法指定要操作的表和列。
		/// 否则要操作的表将使用默认值。
		/// </remarks>
		public int Delete()
		{
			if( query == null ) return -1;
			return query.Where( this ).Delete();
		}

		/// <summary>
		/// 创建、配置并执行dbhelper来删除满足查询条件的记录。
		/// </summary>
		/// <param name="val">Limit 方法所指定列的值。</param>
		/// <returns>执行成功时返回所影响的行数，否则返回 -1 。</returns>
		/// <remarks>
		/// 注意
		/// 在使用 Delete 前先调用 Select 和 Limit 方法指定要操作的表和列。
		/// 否则要操作的表将使用默认值。
		/// </remarks>
		public int Delete(object val)
		{
			if( query == null ) return -1;
			return query.Where( this ).Delete( val );
		}
		
		/// <summary>
		/// 删除此表中所有的记录。
		/// </summary>
		/// <returns>执行成功时返回所影响的行数，否则返回 -1 。</returns>
		/// <remarks>
		/// 注意
		/// 在使用 Delete 前先调用 Select 和 Limit 方法指定要操作的表和列。
		/// 否则要操作的表将使用默认值。
		/// </remarks>
		public int DeleteAll()
		{
			if( query == null ) return -1;
			return query.Where( this ).DeleteAll();
		}

		/// <summary>
		/// 创建、配置并执行dbhelper来更新满足查询条件的记录。
		/// </summary>
		/// <returns>执行成功时返回所影响的行数，否则返回 -1 。</returns>
		/// <remarks>
		/// 注意
		/// 在使用 Update 前先调用 Select 和 Limit 方法指定要操作的表和列。
		/// 否则要操作的表将使用默认值。
		/// </remarks>
		public int Update()
		{
			if( query == null ) return -1;
			return query.Where( this ).Update();
		}

		/// <summary>
		/// 克隆出一个相同的 Where 对象副本
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// The criteria are carried over as the same instances, not copies: the primary one
			// and those added with And and Not.
			Where where = new Where( this.query , Criteria );
			foreach( ICriteria c in criterias )
				where.criterias.Add( c );
			return where;
		}
	}
}
