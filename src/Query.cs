/*
 * Builds SQL statements for one table or view and runs them: select, insert, update, delete, count
 * and paged select. The table name is resolved to a schema through the driver. Fluent calls then
 * collect select items, aggregate functions, joins, one restriction, grouping, having, ordering,
 * update assignments, insert values and named parameters. The Generate methods turn that state
 * into text in SQL clause order. Each run method sets the statement's command text, then binds the
 * parameters through PrepareParameter, then executes, and calls Clear in a finally block, so the
 * collected state serves one statement only. For the restriction, a filter wins over a where, and
 * a where wins over a condition.
 */
using System;
using System.Collections;
using NDO;
using NDO.Common;
using System.Text;
using System.Data;
using NDO.Driver;


namespace NDO
{
    public class Query
    {
        #region 字段成员
        /// <summary>
        /// Comes from the manager and provides the schema lists, name quoting, the parameter prefix
        /// and the paging dialect.
        /// </summary>
        protected internal DBDriver driver = null;
        protected INDOManager Db = null;
        /// <summary>
        /// One statement object is created per Query and reused for every command it runs;
        /// CountPageRows swaps it out only while it counts.
        /// </summary>
        protected IStatement stmt = null;
        protected bool isParamQuery = true;
        /// <summary>
        /// Named values bound before a command runs. They are filled by AddParam, by criteria
        /// through NewParamName, by conditions and subqueries taken from other queries, and by an
        /// insert's source query.
        /// </summary>
        protected internal NameObjectCollection parameters = null;
        protected string tableName;
        protected internal BasicTableSchema table;
        protected string commandText = string.Empty;
        /// <summary>
        /// Used only when no filter text is set and where is null; see ParseWhere.
        /// </summary>
        protected internal Condition conditon = null;
        protected internal Where where = null;
        /// <summary>
        /// Holds the free filter text, which ParseWhere checks before any where or condition.
        /// </summary>
        internal FilterParser filterParser = null;
        protected internal OrderBy orderBy;
        /// <summary>
        /// When set, MainTable returns it and the FROM clause writes it after the quoted table
        /// name.
        /// </summary>
        private string tableAlias = null;

        private FuncCollection funcs = new FuncCollection();
        private JoinCollection joins = new JoinCollection();
        /// <summary>
        /// Holds QueryColumn, SelectCase and Query objects in call order; GenerateSelectSql writes
        /// each kind in its own way.
        /// </summary>
        private ArrayList columns = new ArrayList();
        private Hashtable groupColumns = new Hashtable();
        /// <summary>
        /// Source query for an INSERT ... SELECT; when set, GenerateInsertSql uses it instead of
        /// the values.
        /// </summary>
        private Query select = null;
        /// <summary>
        /// Keyed by column name, with one UpdateSet per column, so repeated Set calls on a column
        /// keep a single assignment.
        /// </summary>
        private NameObjectCollection setts = new NameObjectCollection();
        /// <summary>
        /// True when the name was found in the view list, or when a schema with no columns was
        /// passed in. Insert, Update and the Delete methods then return -2 without running.
        /// </summary>
        internal bool IsView = false;
        /// <summary>
        /// Only has an effect when no aggregate functions were added.
        /// </summary>
        private bool distinct = false;
        internal Columns insertColumns = null;
        protected internal Values values = null;
        protected GroupBy groupBy = null;
        protected internal Having having = null;
        #endregion

        #region 构造函数
        /// <summary>
        /// Uses the process-wide NDOManager instance. A blank name throws before any schema lookup.
        /// </summary>
        public Query(string tableName)
        {
            if (tableName == null || tableName.Trim() == "")
            {
                throw new ArgumentNullException("tableName", "表名不允许为空！");
            }

            this.tableName = tableName;
            Db = NDOManager.Instance;
            driver = Db.Driver;
            this.Init();
        }

        /// <summary>
        /// Resolves the table or view schema before building the FilterParser, which needs the
        /// schema. Tables are checked first, so a name found in both lists is treated as a table.
        /// </summary>
        private void Init()
        {
            if (driver.DbSchema.TableList.Contains(tableName))
            {
                table = driver.GetTableSchema(tableName);
            }
            else if (driver.DbSchema.ViewList.Contains(tableName))
            {
                IsView = true;
                table = driver.GetViewSchema(tableName);
            }
            else
            {
                // A name that is in neither list fails here, so every constructed Query has a
                // schema.
                throw new NotFoundException("表名：" + tableName + " 不存在！");
            }
            filterParser = new FilterParser(table, driver);
            stmt = Db.CreateStatement();
            parameters = new NameObjectCollection();
        }

        public Query(string tableName, string tableAlias) : this(tableName)
        {
            this.tableAlias = tableAlias;
        }

        /// <summary>
        /// A null manager falls back to the NDOManager singleton, so this overload also works for
        /// callers that have no manager at hand.
        /// </summary>
        public Query(string tableName, INDOManager db)
        {
            if (tableName == null || tableName.Trim() == "")
            {
                throw new ArgumentNullException("tableName", "表名不允许为空！");
            }

            this.tableName = tableName;
            if (db == null)
            {
                Db = NDOManager.Instance;
            }
            else
            {
                Db = db;
            }
            driver = Db.Driver;
            this.Init();
        }

        public Query(string tableName, string tableAlias, INDOManager db) : this(tableName, db)
        {
            this.tableAlias = tableAlias;
        }

        /// <summary>
        /// Takes the schema as given and does not look it up in the driver's table or view lists,
        /// so Init is not called and its setup steps are repeated inline.
        /// </summary>
        public Query(BasicTableSchema table, INDOManager db)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table", "表Schema不允许为空！");
            }

            tableName = table.Name;
            this.table = table;
            // A schema without columns is taken to be a view. This blocks the write methods and
            // makes GenerateSqlForPage(int, int) skip the key lookup.
            IsView = table.Columns.Count == 0;

            if (db == null)
            {
                Db = NDOManager.Instance;
            }
            else
            {
                Db = db;
            }
            driver = Db.Driver;
            filterParser = new FilterParser(table, driver);
            stmt = Db.CreateStatement();
            parameters = new NameObjectCollection();
        }
        #endregion

        #region 公有属性和方法
        /// <summary>
        /// Table的BasicTableSchema
        /// </summary>
        public virtual BasicTableSchema Table
        {
            get {return table;}
        }

        protected internal bool IsNullOrEmpty(string str)
        {
            return str == null || str.Trim() == "";
        }

        protected bool Contains(string source, string dist)
        {
            return source.IndexOf(dist) != -1;
        }

        public bool IsParamQuery
        {
            get{return isParamQuery;}
            set{isParamQuery = value;}
        }

        public string Quote(string name)
        {
            return driver.Quote(name);
        }

        /// <summary>
        /// DbCommand中的参数集
        /// </summary>
        public NameObjectCollection Params
        {
            get{return parameters;}
        }

        public DBDriver Provider
        {
            get{return driver;}
        }
        /// <summary>
        /// Parses the current filter text on each read, without rewriting parameter tokens.
        /// </summary>
        internal string FilterExpression
        {
            get{return filterParser.Parse();}
        }
        protected void UpdateCheck()
        {
            if (IsView)
            {
                throw new Exception("不能对视图进行更新操作！");
            }
        }
        /// <summary>
        /// Filter text names parameters with "@". For drivers that use another prefix, each bound
        /// name is rewritten to the driver's form. With no parameters, or with a driver that
        /// already uses "@", the text is returned unchanged.
        /// </summary>
        protected internal string ValidateParamToken(string sql)
        {
            if (Params.Count < 1)
            {
                return sql;
            }

            if (driver.NamedPrefix == "@")
            {
                return sql;
            }
            else
            {
                string[] keys = parameters.AllKeys;
                string name;
                foreach (string key in keys)
                {
                    // A key stored as "@x" or as "x" is searched for as "@x" in both cases, while
                    // the driver formats the key exactly as stored.
                    name = key.StartsWith("@") ? key : "@" + key;
                    // Only the whole token is replaced, so @id does not change the start of @id2.
                    sql = System.Text.RegularExpressions.Regex.Replace(sql, System.Text.RegularExpressions.Regex.Escape(name) + @"\b", driver.FormatParameterForSql(key));
                }
            }

            return sql;
        }

        /// <summary>
        /// Binds every collected parameter to the statement. It must run after the command text is
        /// set, and after SQL generation, because generation can add parameters from subqueries or
        /// an insert's source query.
        /// </summary>
        protected internal void PrepareParameter()
        {
            if (parameters.Count > 0)
            {
                string[] keys = parameters.AllKeys;
                BaseColumnSchema columnSchema;
                foreach (string key in keys)
                {
                    // A key that matches a column binds with that column's name, DbType and
                    // length. Suffixed names from NewParamName, such as "age_3", match no column
                    // and take the untyped branch.
                    columnSchema = table.Columns[key];
                    if (columnSchema != null)
                    {
                        stmt.MakeInParam(columnSchema.Name, columnSchema.DbType, columnSchema.Length, parameters[key]);
                    }
                    else
                    {
                        // An untyped value turns preparation off for the statement.
                        stmt.MakeInParam(key, parameters[key]);
                        stmt.IsPrepare = false;
                    }
                }
            }
        }

        #endregion

        #region 添加列与生成Select语句相关函数
        /// <summary>
        /// 查询一指定列
        /// </summary>
        /// <param name="columnName">列名称</param>
        /// <returns>查询中列的类型</returns>
        public QueryColumn this[string columnName]
        {
            get{return Column(columnName);}
        }

        /// <summary>
        /// Builds the column through Column(columnName), so an unqualified name gets MainTable, and
        /// then sets the alias.
        /// </summary>
        public QueryColumn this[string columnName, string alias]
        {
            get
            {
                QueryColumn qc = Column(columnName);
                qc.ColumnAlias = alias;
                return qc;
            }
        }

        /// <summary>
        /// The table name is used as given; no MainTable default is applied.
        /// </summary>
        public QueryColumn this[string tableName, string columnName, string alias]
        {
            get
            {
                QueryColumn qc = new QueryColumn(tableName, columnName, alias);
                qc.Query = this;
                return qc;
            }
        }

        /// <summary>
        /// If the QueryColumn built from the text has no table name, it gets MainTable, which is
        /// the alias when one was set.
        /// </summary>
        public QueryColumn Column(string column)
        {
            QueryColumn col = new QueryColumn(column);
            if (col.TableName == null || col.TableName.Trim() == "")
            {
                col.TableName = MainTable;
            }
            col.Query = this;
            return col;
        }

        public QueryColumn Column(string tableName, string column)
        {
            QueryColumn col = new QueryColumn(tableName, column);
            col.Query = this;
            return col;
        }

        public QueryColumn Column(string tableName, string column, string alias)
        {
            QueryColumn col = new QueryColumn(tableName, column, alias);
            col.Query = this;
            return col;
        }

        /// <summary>
        /// Adds the column to the select list and returns the query, so calls can be chained.
        /// </summary>
        public Query SelectColumn(string column)
        {
            QueryColumn col = Column(column);
            columns.Add(col);
            return this;
        }
        /// <summary>
        /// Short form of SelectColumn with the same effect.
        /// </summary>
        public Query _(string column )
        {
            columns.Add(Column(column));
            return this;
        }

        public Query SelectColumn(string tableName, string column)
        {
            QueryColumn col = new QueryColumn(tableName, column);
            col.Query = this;
            columns.Add(col);
            return this;
        }

        public Query _(string tableName, string column)
        {
            QueryColumn col = new QueryColumn(tableName, column);
            col.Query = this;
            columns.Add(col);
            return this;
        }

        public Query SelectColumn(string tableName, string column, string columnAlias)
        {
            QueryColumn col = new QueryColumn(tableName, column, columnAlias);
            col.Query = this;
            columns.Add(col);
            return this;
        }

        public Query _(string tableName, string column, string columnAlias)
        {
            QueryColumn col = new QueryColumn(tableName, column, columnAlias);
            col.Query = this;
            columns.Add(col);
            return this;
        }

        public Query SelectColumn(QueryColumn col)
        {
            col.Query = this;
            columns.Add(col);
            return this;
        }

        public Query _(QueryColumn col)
        {
            col.Query = this;
            columns.Add(col);
            return this;
        }

        /// <summary>
        /// A null subquery is ignored. The subquery keeps its own Query, so its parameters stay
        /// with it until GenerateSelectSql copies them in.
        /// </summary>
        public Query _(Query query)
        {
            if (query != null)
            {
                columns.Add(query);
            }
            return this;
        }

        public Query __(params object[] selectList)
        {
            return Select(selectList);
        }

        /// <summary>
        /// Accepts strings, QueryColumn, SelectCase and Query items, handled in the same way as the
        /// single-item methods. Any other type throws, and items before it stay added. A null or
        /// empty list changes nothing.
        /// </summary>
        public Query Select(params object[] selectList)
        {
            if (selectList != null && selectList.Length > 0)
            {
                foreach (object obj in selectList)
                {
                    if (obj is string)
                    {
                        columns.Add(Column((string)obj));
                    }
                    else if (obj is QueryColumn)
                    {
                        ((QueryColumn)obj).Query = this;
                        columns.Add(obj);
                    }
                    else if (obj is SelectCase)
                    {
                        ((SelectCase)obj).Query = this;
                        columns.Add(obj);
                    }
                    else if (obj is Query)
                    {
                        columns.Add(obj);
                    }
                    else
                    {
                        throw new ArgumentException("selectList 中的成员必须是字符串或QueryColumn类型!", "selectList");
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// A function without a table name gets MainTable. Functions are written before the plain
        /// columns in the select list.
        /// </summary>
        public Query AddFunc(Func func)
        {
            if (func.TableName == null || func.TableName.Trim() == "")
            {
                func.TableName = MainTable;
            }
            func.Query = this;
            funcs.Add(func);
            return this;
        }

        /// <summary>
        /// Shorthands that build the aggregate with the static Func factory and add it through
        /// AddFunc, so the MainTable default applies to the overloads without a table name.
        /// </summary>
        public Query Count(string column)
        {
            return AddFunc(Func.Count(column));
        }

        public Query Sum(string column)
        {
            return AddFunc(Func.Sum(column));
        }

        public Query Avg(string column)
        {
            return AddFunc(Func.Avg(column));
        }

        public Query Min(string column)
        {
            return AddFunc(Func.Min(column));
        }

        public Query Max(string column)
        {
            return AddFunc(Func.Max(column));
        }

        public Query Count(string tableName, string column)
        {
            return AddFunc(Func.Count(tableName, column));
        }

        public Query Sum(string tableName, string column)
        {
            return AddFunc(Func.Sum(tableName, column));
        }

        public Query Avg(string tableName, string column)
        {
            return AddFunc(Func.Avg(tableName, column));
        }

        public Query Min(string tableName, string column)
        {
            return AddFunc(Func.Min(tableName, column));
        }

        public Query Max(string tableName, string column)
        {
            return AddFunc(Func.Max(tableName, column));
        }

        public Query Count(string tableName, string column, string alias)
        {
            return AddFunc(Func.Count(tableName, column, alias));
        }

        public Query Sum(string tableName, string column, string alias)
        {
            return AddFunc(Func.Sum(tableName, column, alias));
        }

        public Query Avg(string tableName, string column, string alias)
        {
            return AddFunc(Func.Avg(tableName, column, alias));
        }

        public Query Min(string tableName, string column, string alias)
        {
            return AddFunc(Func.Min(tableName, column, alias));
        }

        public Query Max(string tableName, string column, string alias)
        {
            return AddFunc(Func.Max(tableName, column, alias));
        }

        #endregion

        #region 生成From子串相关函数
        /// <summary>
        /// Returns the Join rather than the Query, so the caller goes on to describe the join.
        /// Joins are written after FROM in the order they were added.
        /// </summary>
        public Join InnerJoin(string joinTable)
        {
            Join j = new Join(joinTable).InnerJoin;
            j.Query = this;
            joins.Add(j);
            return j;
        }

        public Join FullJoin(string joinTable)
        {
            Join j = new Join(joinTable).FullJoin;
            j.Query = this;
            joins.Add(j);
            return j;
        }

        public Join LeftJoin(string joinTable)
        {
            Join j = new Join(joinTable).LeftJoin;
            j.Query = this;
            joins.Add(j);
            return j;
        }

        public Join RightJoin(string joinTable)
        {
            Join j = new Join(joinTable).RightJoin;
            j.Query = this;
            joins.Add(j);
            return j;
        }
        #endregion
        #region 生成Where子句相关函数

        /// <summary>
        /// Builds a Where bound to this query but does not install it; pass the result to
        /// Where(Where) to use it.
        /// </summary>
        public Where NewWhere(string columnName, object value)
        {
            return new Where(this, new SimpleCriteria(Op.Equals, columnName, value));
        }

        public Where NewWhere(string columnName, Op op, object value)
        {
            return new Where(this, new SimpleCriteria(op, columnName, value));
        }

        public Where NewWhere(ICriteria criteria)
        {
            return new Where(this, criteria);
        }

        public Where NewWhere(string tableName, string columnName, object value)
        {
            return new Where(this, new SimpleCriteria(Op.Equals, tableName, columnName, value));
        }

        public Where NewWhere(string tableName, string columnName, Op op, object value)
        {
            return new Where(this, new SimpleCriteria(op, tableName, columnName, value));
        }

        /// <summary>
        /// Like Column, an empty table name defaults to MainTable.
        /// </summary>
        public Condition NewCondition(string columnName)
        {
            Condition condition = new Condition(columnName);
            if (condition.TableName == null || condition.TableName.Trim() == "")
            {
                condition.TableName = MainTable;
            }
            condition.Query = this;
            return condition;
        }

        public Condition NewCondition(string tableName, string columnName)
        {
            Condition condition = new Condition(tableName, columnName);
            condition.Query = this;
            return condition;
        }

        /// <summary>
        /// Each Where overload replaces any earlier where; the overloads without an Op compare with
        /// Op.Equals.
        /// </summary>
        public Query Where(string columnName, object value)
        {
            where = new Where(this, new SimpleCriteria(Op.Equals, columnName, value));
            return this;
        }

        public Query Where(string columnName, Op op, object value)
        {
            where = new Where(this, new SimpleCriteria(op, columnName, value));
            return this;
        }

        public Query Where(ICriteria criteria)
        {
            where = new Where(this, criteria);
            return this;
        }

        public Query Where(string tableName, string columnName, object value)
        {
            where = new Where(this, new SimpleCriteria(Op.Equals, tableName, columnName, value));
            return this;
        }

        public Query Where(string tableName, string columnName, Op op, object value)
        {
            where = new Where(this, new SimpleCriteria(op, tableName, columnName, value));
            return this;
        }

        public Query Where(Where where)
        {
            this.where = where;
            return this;
        }

        /// <summary>
        /// Installs the condition. A condition built on another Query has that query's parameters
        /// copied into this one and is then rebound here, so the values it refers to are bound when
        /// this query runs.
        /// </summary>
        public Query Where(Condition con)
        {
            if (!con.Equals(null))
            {
                if (con.TableName == null || con.TableName.Trim().Length == 0)
                {
                    con.TableName = MainTable;
                }
            }
            // Comparison is by the Equals of the condition's Query; only a different Query
            // triggers the copy.
            if (!con.Query.Equals(this))
            {
                string[] ks = con.Query.parameters.AllKeys;
                foreach (string k in ks)
                {
                    parameters.Add(k, con.Query.parameters[k]);
                }
                con.Query = this;
            }
            conditon = con;

            return this;
        }

        #endregion

        #region 生成Filter子句的函数

        /// <summary>
        /// The filter is read at generation time and takes precedence over any where or condition;
        /// Clear resets it.
        /// </summary>
        public Query Filter(string filter)
        {
            filterParser.Filter = filter;
            return this;
        }

        #endregion

        public SelectCase Case(string column)
        {
            SelectCase sCase = new SelectCase(column);
            sCase.Query = this;
            return sCase;
        }

        #region 隐式声明SQL参数值
        /// <summary>
        /// Used for parameters named in filter text or in criteria built outside this query.
        /// PrepareParameter binds them later by name.
        /// </summary>
        public Query AddParam(string parmaName, object value)
        {
            parameters.Add(parmaName, value);
            return this;
        }

        /// <summary>
        /// The name for a criterion's parameter: a name already bound gets the count as suffix,
        /// so each criterion binds a value of its own, also on a column bound before.
        /// </summary>
        internal string NewParamName(string name)
        {
            // For example, if "age" is already bound and three parameters exist, the new name is
            // "age_3".
            return parameters.Contains(name) ? name + "_" + parameters.Count : name;
        }
        #endregion

        #region Insert Update Delete中使用到的属性及方法

        /// <summary>
        /// Qualifiers default to this name, so columns, functions and conditions refer to the alias
        /// when one is set.
        /// </summary>
        public string MainTable
        {
            get
            {
                if (tableAlias == null || tableAlias.Trim() == "")
                {
                    return tableName;
                }
                return tableAlias;
            }
        }

        internal FuncCollection Funcs
        {
            get
            {
                return funcs;
            }
        }

        internal JoinCollection Joins
        {
            get{return joins; }
        }

        /// <summary>
        /// A getter with a side effect that returns the query for chaining, as in
        /// q.Distinct.Select(...). It is ignored when functions are present.
        /// </summary>
        public Query Distinct
        {
            get{distinct = true; return this;}
        }

        /// <summary>
        /// The column must exist in the schema, else ActiveRecordException. A second Set on the
        /// same column only replaces its value, so the column keeps its first position in the SET
        /// list.
        /// </summary>
        public Query Set(string columnName, object value)
        {
            ArgumentValidation.CheckForNullReference(columnName, "columnName");

            if (Table.Columns[columnName] == null)
            {
                throw new ActiveRecordException("列:" + columnName + " 不存在!");
            }

            if (setts.Contains(columnName))
            {
                UpdateSet us = setts[columnName] as UpdateSet;
                us.ParamValue = value;
                
            }
            else
            {
                UpdateSet us = new UpdateSet(tableName, columnName, value);
                us.Query = this;
                setts[columnName] = us;
            }
            return this;
        }

        /// <summary>
        /// 设置Insert语句中要插入的列
        /// </summary>
        /// <param name="columns">列名</param>
        /// <returns>Query</returns>
        public Query Columns(params string[] columns)
        {
            // Each call replaces the earlier column list; without one, the INSERT lists only the
            // values.
            insertColumns = new Columns(columns);
            return this;
        }

        /// <summary>
        /// Each call replaces the earlier values. The Values object gets this query, so it can
        /// refer back to it when the SQL is generated.
        /// </summary>
        public Query Values(params object[] values)
        {
            this.values = new Values(this, values);
            return this;
        }

        /// <summary>
        /// Sets the source rows for an insert; it is unrelated to the select list built by the
        /// other Select overload.
        /// </summary>
        public Query Select(Query selectQuery)
        {
            this.select = selectQuery;
            return this;
        }

        /// <summary>
        /// 设置要排序的列
        /// </summary>
        /// <param name="columns">要排序的列集合</param>
        /// <returns>Query</returns>
        public Query Desc(params string[] columns)
        {
            // Desc and Asc share one OrderBy, created on the first call, so the sort keys build up
            // in call order across both methods.
            if (orderBy == null)
            {
                orderBy = new OrderBy();
            }
            orderBy.Desc(columns);
            return this;
        }

        /// <summary>
        /// 设置要排序的列
        /// </summary>
        /// <param name="columns">要排序的列集合</param>
        /// <returns>Query</returns>
        public Query Asc(params string[] columns)
        {
            if (orderBy == null)
            {
                orderBy = new OrderBy();
            }
            orderBy.Asc(columns);
            return this;
        }

        /// <summary>
        /// Each call replaces the earlier grouping.
        /// </summary>
        public Query GroupBy(params string[] columns)
        {
            groupBy = new GroupBy(columns);
            return this;

        }

        /// <summary>
        /// The condition on the groups, written as HAVING after GROUP BY. Each call replaces the
        /// previous one.
        /// </summary>
        public Query Having(ICriteria criteria)
        {
            having = new Having(this, criteria);
            return this;
        }
        #endregion

        #region 私有和内部函数
        /// <summary>
        /// 是否是单个表的操作
        /// </summary>
        public bool IsSingleTableQuery
        {
          // True while no join has been added.
          get{return joins.Count ==0;}
        }

        /// <summary>
        /// Resets everything a statement is built from: where, condition, filter, order, group,
        /// having, distinct, joins, columns, sets, values, the insert's source query and the
        /// parameters. The table, alias, driver and statement object are kept, so the same Query
        /// instance can build a new statement on the same table.
        /// </summary>
        public void Clear()
        {
            where = null;
            conditon = null;
            orderBy = null;
            groupBy = null;
            having = null;
            distinct = false;
            select = null;

            // Parameters go too, so values from the previous statement are never bound to the next
            // one.
            parameters.Clear();
            filterParser.Filter = "";
            joins.Clear();
            funcs.Clear();
            columns.Clear();
            groupColumns.Clear();
            values = null;
            insertColumns = null;
            setts.Clear();

            return;
        }

        /// <summary>
        /// All writes go through here. Clear runs in the finally block, so every builder state
        /// that Clear names is reset whether the command succeeds or throws. The query can then be reused for the next statement.
        /// </summary>
        private int Save(string sql)
        {
            int i = -1;
            try 
            {
                stmt.CommandText = sql;
                // Binding follows the command text, which is already complete here, so any
                // parameters gathered during generation are included.
                PrepareParameter();
                i = stmt.Update();
            } 
            catch(Exception e) 
            {
                throw e;
            } 
            finally 
            {
                Clear();
            }
			return i;
        }
        #region GeneratSQL

        /// <summary>
        /// Appends the operator and exactly one restriction: the filter, else the where, else the
        /// condition. With none of them, nothing is appended, and the statement has no WHERE.
        /// </summary>
        protected void ParseWhere(ref StringBuilder sql, string whereOperator)
        {
            if (!IsNullOrEmpty(filterParser.Filter)) // 先判断Filter是否为空
            {
                // Only the filter text has its parameter tokens rewritten for the driver.
                sql.Append(whereOperator).Append(Cons.NewLineTab + ValidateParamToken(filterParser.Parse()));
            }
            else if (this.where != null) // 再判断Where是否为空
            {
                sql.Append(whereOperator).Append(Cons.NewLineTab + where.SqlString);
            }
            else if (!Object.Equals(conditon, null) && !IsNullOrEmpty(conditon.GenerateSqlString()))
            {
                // The condition is checked through GenerateSqlString, so one that yields no text
                // adds no WHERE. The appended text comes from its string form.
                sql.Append(whereOperator).Append(Cons.NewLineTab + conditon);
            }
        }

        /// <summary>
        /// An insert reads either from the source query or from the values. A query with neither a
        /// source query nor values cannot produce insert text.
        /// </summary>
        public virtual string GenerateInsertSql()
        {
            StringBuilder sql = new StringBuilder("INSERT INTO ").Append(Quote(tableName));
            if (select != null)
            {
                // The source query's SQL follows the table name directly, which gives the INSERT
                // INTO t SELECT ... form.
                sql.Append(Environment.NewLine + select.GenerateSelectSql());
                // The source's parameters are read after its SQL is generated, so any it gathered
                // from subqueries are carried over as well, for Save to bind.
                if (select.parameters.Count > 0)
                {
                    string[] keys = select.parameters.AllKeys;
                    foreach (string key in keys)
                    {
                        parameters.Add(key, select.parameters[key]);
                    }
                }
            }
            else
            {
                // With Columns("a", "b") and Values(1, 2), the text reads INSERT INTO t, then the
                // column list in parentheses, then VALUES and the value list in parentheses, each
                // list on its own indented line.
                if (insertColumns != null)
                {
                    sql.Append(" (" + Environment.NewLine + "\t" + insertColumns.SqlString + Environment.NewLine + ") VALUES (");

                }
                else
                {
                    sql.Append(" VALUES " + "( ");
                }
                sql.Append(Environment.NewLine + "\t" + values.SqlString + Environment.NewLine + ")");
            }

            commandText = sql.ToString();

            return commandText;
        }

        /// <summary>
        /// With no filter, where or condition, the statement has no WHERE and removes every row of
        /// the table.
        /// </summary>
        public virtual string GenerateDeleteSql()
        {
            StringBuilder sql = new StringBuilder("DELETE FROM ").Append(Quote(tableName) + Environment.NewLine);

            ParseWhere(ref sql, "WHERE ");
            commandText = sql.ToString();

            return commandText;
        }

        /// <summary>
        /// Returns null when Set was never called.
        /// </summary>
        public virtual string GenerateUpdateSql()
        {
            if (setts.Count < 1)
            {
                return null;
            }
            StringBuilder sql = new StringBuilder("UPDATE ").Append(Quote(tableName) + " SET ").Append(Cons.NewLineTab);

            // Assignments are written in the order their columns were first set.
            foreach (UpdateSet us in setts)
            {
                sql.Append(us.SqlString);
            }
            // Drops the last character of the SET list, which follows the final assignment.
            sql.Remove(sql.Length - 1, 1);
            sql.Append(Environment.NewLine);

            ParseWhere(ref sql, "WHERE ");
            commandText = sql.ToString();
            return commandText;
        }

        /// <summary>
        /// Pages by the first column of the table's key, in ascending order. For a view, nothing is
        /// generated and the text from the last generation is returned.
        /// </summary>
        public string GenerateSqlForPage(int currentPageIndex, int pageSize)
        {
            if (!IsView)
            {
                // The select is generated first and handed to the dialect, which wraps it for the
                // given page index and size.
                stmt.CommandText = commandText = Db.Driver.Dialect.GenerateSqlForPageBySql(GenerateSelectSql(), currentPageIndex, pageSize, (this.Table as TableSchema).key.Columns[0].Name, "ASC");
                return AddPageCount();
            }
            return commandText;
        }

        /// <summary>
        /// The caller names the key to page by, so this overload also works for views and tables
        /// without a usable key.
        /// </summary>
        public string GenerateSqlForPage(string keyName, int currentPageIndex, int pageSize)
        {
                stmt.CommandText = commandText = Db.Driver.Dialect.GenerateSqlForPageBySql(GenerateSelectSql(), currentPageIndex, pageSize, keyName, "ASC");
            return AddPageCount();
        }

        /// <summary>
        /// Where the dialect batches, the count of the rows that the pages are taken from follows
        /// the page in the same command, as a second result set.
        /// </summary>
        private string AddPageCount()
        {
            // The dialect's SupportsIdentitySelectInInsert flag decides whether statements are
            // batched. When it holds, the text becomes the page, a ";", and the count query.
            if (driver.Dialect.SupportsIdentitySelectInInsert)
            {
                // The page text is saved here because GeneratePageCountSql regenerates the select
                // and so overwrites commandText.
                string page = commandText;
                stmt.CommandText = commandText = page + ";" + GeneratePageCountSql();
            }
            return commandText;
        }

        /// <summary>
        /// Counts the rows of the select itself, with its restriction, joins and grouping; the
        /// order is left out.
        /// </summary>
        private string GeneratePageCountSql()
        {
            OrderBy order = orderBy;
            // The order is removed while the inner select is generated and put back right after,
            // because the count needs no ordering.
            orderBy = null;
            string sql = "SELECT COUNT(*) FROM (" + GenerateSelectSql() + ") TMP";
            orderBy = order;
            return sql;
        }

        /// <summary>
        /// The number of rows that the pages are taken from, for dialects that do not batch: it
        /// runs on a statement of its own before the page is read, and leaves the query's
        /// restriction and parameters as they were.
        /// </summary>
        internal long CountPageRows()
        {
            // The running statement and the parameter set are kept aside, so the page query that
            // follows still has its own statement and values.
            IStatement pageStmt = stmt;
            NameObjectCollection pageParameters = parameters;
            // A copy is used because generating the count can add subquery parameters, which must
            // not land in the page query's collection.
            parameters = new NameObjectCollection();
            foreach (string key in pageParameters.AllKeys)
            {
                parameters[key] = pageParameters[key];
            }
            try
            {
                // The count gets a new statement of its own; the finally block restores the
                // original statement and parameters even when it fails.
                stmt = Db.CreateStatement(GeneratePageCountSql());
                PrepareParameter();
                return Convert.ToInt64(stmt.GetScalar());
            }
            finally
            {
                stmt = pageStmt;
                parameters = pageParameters;
            }
        }

        /// <summary>
        /// Writes the clauses in SQL order: functions, then DISTINCT or columns or "*", then FROM
        /// with the alias and joins, the restriction, GROUP BY, HAVING and ORDER BY. The result is
        /// also stored in commandText.
        /// </summary>
        public virtual string GenerateSelectSql()
        {
            if (tableName == null || tableName.Trim() == "")
            {
                throw new ArgumentNullException("tableName", "表名不允许为空！");
            }

            StringBuilder selectSql = new StringBuilder("SELECT ");

            string whereOperator = "WHERE ";

            if (funcs.Count > 0)
            {
                foreach (Func f in funcs)
                {
                    // Each function is written with a trailing comma, ready for the columns that
                    // may follow.
                    selectSql.Append(Cons.NewLineTab).Append(f.SqlString + ",");
                }
                // The last comma is removed only when no columns follow. Otherwise Count("id")
                // plus SelectColumn("name") gives the count, a comma, and then the name column.
                if (columns.Count == 0)
                {
                    selectSql.Remove(selectSql.Length - 1, 1);
                }
            }
            else if (distinct)
            {
                // DISTINCT is written only when no functions were added.
                selectSql.Append("DISTINCT ");
            }

            // Every select item ends with a comma; the comma after the last one is removed once
            // the loop ends.
            if (columns.Count != 0)
            {
                foreach (object obj in columns)
                {
                    if (obj is QueryColumn)
                    {
                        selectSql.Append(Cons.NewLineTab + (string)(QueryColumn)obj + ",");
                    }
                    else if (obj is SelectCase)
                    {
                        selectSql.Append(Cons.NewLineTab + ((SelectCase)obj).GenerateSqlString() + ",");
                    }
                    else if (obj is Query)
                    {
                        Query subQuery = (Query)obj;
                        // A subquery is written in parentheses as a single select item.
                        selectSql.Append(Cons.NewLineTab + "(" + subQuery.GenerateSelectSql() + "),");
                        // The subquery's parameters go along, as for an insert from a select.
                        foreach (string key in subQuery.parameters.AllKeys)
                        {
                            parameters[key] = subQuery.parameters[key];
                        }
                    }
                }
                selectSql.Remove(selectSql.Length - 1, 1);
            }
            else if (funcs.Count == 0)
            {
                // "*" is used only when there are neither functions nor columns.
                selectSql.Append(" * ");
            }

            // The table name is quoted; the alias, if set, follows unquoted.
            selectSql.Append(Environment.NewLine + "FROM " + Quote(tableName) + " ");

            if (!IsNullOrEmpty(tableAlias))
            {
                selectSql.Append(tableAlias + " ");
            }
            if (joins.Count > 0)
            {
                foreach (Join join in joins)
                {
                    selectSql.Append(Environment.NewLine + join.SqlString);
                }
            }
            selectSql.Append(Cons.NewLine);

            // The restriction must come before GROUP BY, HAVING and ORDER BY, which are appended
            // next.
            ParseWhere(ref selectSql, whereOperator);

            if (groupBy != null)
            {
                selectSql.Append(Environment.NewLine + groupBy.SqlString);
            }
            if (having != null)
            {
                selectSql.Append(Environment.NewLine + "HAVING " + having.SqlString);
            }

            if (orderBy != null)
            {
                selectSql.Append(Environment.NewLine + orderBy.SqlString);
            }

            commandText = selectSql.ToString();
            return commandText;
        }

        /// <summary>
        /// The count uses the main table with its alias and joins, and the active filter, where or
        /// condition; grouping and ordering are not part of it.
        /// </summary>
        protected virtual string GenerateCountSql()
        {
            StringBuilder sql = new StringBuilder("SELECT COUNT(*) FROM ").Append(Quote(tableName)); ;
            if (!IsNullOrEmpty(tableAlias)) sql.Append(" " + tableAlias);
            foreach (Join join in joins) sql.Append(Environment.NewLine + join.SqlString);

            // This operator string starts with a space because no line break follows the table
            // name and joins here.
            ParseWhere(ref sql, " WHERE ");

            return sql.ToString();
        }

        #endregion

        /// <summary>
        /// Generation comes before binding so that parameters gathered from subqueries are bound
        /// too.
        /// </summary>
        private void PrepareSelectSql()
        {
            stmt.CommandText = GenerateSelectSql();
            PrepareParameter();
        }

        private void PrepareSqlForPage(int currentPageIndex, int pageSize)
        {
            stmt.CommandText = GenerateSqlForPage(currentPageIndex, pageSize);
            PrepareParameter();
        }

        private void PrepareSqlForPage(string keyName, int currentPageIndex, int pageSize)
        {
            stmt.CommandText = GenerateSqlForPage(keyName, currentPageIndex, pageSize);
            PrepareParameter();
        }

        #endregion
        #region 操作数据的函数

        /// <summary>
        /// -2 marks a view. Nothing runs, and because Save is not reached, the collected state is
        /// not cleared.
        /// </summary>
        public virtual int Insert()
        {
            if (IsView)
            {
                return -2;
            }

            return Save(GenerateInsertSql());
        }

        /// <summary>
        /// 向数据源变更指定数据的方法
        /// </summary>
        /// <returns></returns>
        public virtual int Update()
        {
            if (IsView)
            {
                return -2;
            }

            // When no column was set, GenerateUpdateSql returns null and that value is passed to
            // Save as the command text.
            return Save(GenerateUpdateSql());
        }

        /// <summary>
        /// 从数据源删除数据的方法
        /// </summary>
        /// <returns></returns>
        public virtual int Delete()
        {
            if (IsView)
            {
                return -2;
            }
            return Save(GenerateDeleteSql());
        }

        /// <summary>
        /// Replaces any earlier where with an equality on the first key column. A filter, if set,
        /// still takes precedence in ParseWhere.
        /// </summary>
        public virtual int Delete(object key)
        {
            if (IsView)
            {
                return -2;
            }

            this.Where((this.Table as TableSchema).key.Columns[0].Name, key);
            return Save(GenerateDeleteSql());
        }

        /// <summary>
        /// Runs directly rather than through Save, so no parameters are bound and the collected
        /// state is kept.
        /// </summary>
        public virtual int DeleteAll()
        {
            if (IsView)
            {
                return -2;
            }
            stmt.CommandText = "DELETE FROM " + Quote(tableName);
            return stmt.Update();
        }

        /// <summary>
        /// Generates the select, binds the parameters and returns the first value. The state is
        /// cleared whether or not the call throws.
        /// </summary>
        public object GetScalar()
        {
			object scalar = null;
			try 
			{
				PrepareSelectSql();
				scalar = stmt.GetScalar();
			} 
			catch(Exception e) 
			{
				throw e;
			} 
			finally 
			{
				Clear();
			}
			return scalar;
        }

        /// <summary>
        /// Clear resets only the builder state and does not touch the statement, so the reader
        /// obtained from it is returned as it is.
        /// </summary>
        public IDataReader GetReader()
        {
			IDataReader reader = null;
            try
            {
                PrepareSelectSql();
                reader = stmt.GetReader();
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                Clear();
            }
			return reader;
        }

        /// <summary>
        /// With a batching dialect, the page is the reader's first result set and the row count
        /// follows it as the next.
        /// </summary>
        public IDataReader GetReader(int currentPageIndex, int pageSize)
        {
            IDataReader reader = null;
            try
            {
                PrepareSqlForPage(currentPageIndex, pageSize);
                reader = stmt.GetReader();
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                Clear();
            }
			return reader;
        }

        public IDataReader GetReader(string keyName, int currentPageIndex, int pageSize)
        {
            IDataReader reader = null;
            try
            {
                PrepareSqlForPage(keyName, currentPageIndex, pageSize);
                reader = stmt.GetReader();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                Clear();
            }
            return reader;
        }

        public DataRow GetDataRow()
        {
			DataRow dr = null;
            try 
            {
                PrepareSelectSql();

                dr = stmt.GetDataRow();
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                Clear();
            }
			return dr;
        }

        public DataTable GetDataTable()
        {
			DataTable dt = null;
            try 
            {
                PrepareSelectSql();

                dt = stmt.GetDataTable();
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                Clear();
            }

			return dt;
        }

        public DataSet GetDataSet()
        {
			DataSet ds = null;
            try 
			{
				PrepareSelectSql();
				ds = stmt.GetDataSet();
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                Clear();
            }

			return ds;
        }

        /// <summary>
        /// The paged form uses the same paging SQL as the paged GetReader, including the count that
        /// batching dialects append.
        /// </summary>
        public DataSet GetDataSet(int currentPageIndex, int pageSize)
        {
			DataSet ds = null;
            try 
			{
                PrepareSqlForPage(currentPageIndex, pageSize);
				ds = stmt.GetDataSet();
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                Clear();
            }
			return ds;
        }

        public DataSet GetDataSet(string keyName, int currentPageIndex, int pageSize)
        {
            DataSet ds = null;
            try
            {
                PrepareSqlForPage(keyName, currentPageIndex, pageSize);
                ds = stmt.GetDataSet();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                Clear();
            }
            return ds;
        }

        /// <summary>
        /// Uses GenerateCountSql, so grouping and ordering do not affect the count.
        /// </summary>
        public long Count()
        {
            object o = null;
            try 
            {
                stmt.CommandText = GenerateCountSql();
                PrepareParameter();

	            o = stmt.GetScalar();
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                Clear();
            }
            // The scalar is parsed from its string form. -1 is returned only when the command gave
            // null.
            if (o != null)
            {
                return long.Parse(o.ToString());
            }
            return -1;
        }

        #endregion

    }
}
