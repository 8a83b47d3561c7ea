using System;
using System.Data;
using System.Collections;
using System.Data.Common;
namespace NDO
{
    /// <summary> 
    /// 使用自动装配对象模型的查询实体 
    /// </summary> 
    /// <remarks>EntityQuery 
    /// 用法参考NDO文档
    /// </remarks> 
    public class EntityQuery : EntiryQueryBase
    {
        Entity entity = null;
        IDictionary dirtyColumnSettings = null;
        Map settings = null;

        /// <summary>
        /// The base query and this object hold the same dirtyColumnSettings and settings objects as
        /// the entity. Values written through the entity are therefore seen by the query when it
        /// builds its SQL.
        /// </summary>
        internal EntityQuery(Entity entity, INDOManager nm) : base(entity.TableName, nm, entity.dirtyColumnSettings, entity.settings)
        {
            this.entity = entity;
            dirtyColumnSettings = entity.dirtyColumnSettings;
            settings = entity.settings;
        }

        /// <summary>
        /// Key value of the wrapped entity. Only the first key column is used, so a composite key
        /// is narrowed to its first part. A view has no key, so it reads as null and writes are
        /// ignored.
        /// </summary>
        protected override object ID
        {
            get
            {
                if (IsView) return null;
                // Reads the current key value straight from the entity's settings map. If no value
                // has been set, this is whatever the map returns for a missing name.
                return settings[(Table as TableSchema).key.Columns[0].Name];
            }
            set
            {
                if (!IsView)
                    entity.SetValue((Table as TableSchema).key.Columns[0].Name, value);
            }
        }

        /// <summary>
        /// 设置一个聚合函数
        /// </summary>
        /// <param name="func">A Func object which description the function</param>
        /// <returns>EntityQuery</returns>
        public new EntityQuery AddFunc(Func func)
        {
            // The base returns this same object, so the cast keeps fluent chaining on EntityQuery.
            // It yields null only if the base returns a different type.
            return base.AddFunc(func) as EntityQuery;
        }

        /// <summary>
        /// Count a column
        /// <code>
        /// db.Find&lt;Person&gt;().Count("id");
        /// //SQL: SELECT COUNT(id) FROM Person
        /// </code>
        /// </summary>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Count(string column)
        {
            // All aggregate helpers add a function to the query rather than running it. The chain
            // still needs Find, Get or a reader to execute it.
            return AddFunc(Func.Count(column));
        }

        /// <summary>
        /// Sums up the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Sum("salary");
        /// //SQL: SELECT SUM(salary) FROM Person
        /// </code>
        /// </summary>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Sum(string column)
        {
            return AddFunc(Func.Sum(column));
        }

        /// <summary>
        /// Calculates the average of the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Avg("height");
        /// //SQL: SELECT AVG(height) FROM Person
        /// </code>
        /// </summary>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Avg(string column)
        {
            return AddFunc(Func.Avg(column));
        }

        /// <summary>
        /// Returns the maximum of the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Max("age");
        /// //SQL: SELECT MAX(age) FROM Person
        /// </code>
        /// </summary>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Max(string column)
        {
            return AddFunc(Func.Max(column));
        }

        /// <summary>
        /// Returns the minimum of the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Min("score");
        /// //SQL: SELECT MIN(score) FROM Person
        /// </code>
        /// </summary>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Min(string column)
        {
            return AddFunc(Func.Min(column));
        }

        /// <summary>
        /// Count a column
        /// <code>
        /// db.Find&lt;Person&gt;().Count("Person","id");
        /// //SQL: SELECT COUNT(Person.id) FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Count(string tableName, string column)
        {
            return AddFunc(Func.Count(tableName, column));
        }

        /// <summary>
        /// Sums up the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Sum("Person","salary");
        /// //SQL: SELECT SUM(Person.salary) FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Sum(string tableName, string column)
        {
            return AddFunc(Func.Sum(tableName, column));
        }

        /// <summary>
        /// Calculates the average of the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Avg("Person","height");
        /// //SQL: SELECT AVG(Person.height) FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Avg(string tableName, string column)
        {
            return AddFunc(Func.Avg(tableName, column));
        }

        /// <summary>
        /// Returns the maximum of the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Max("Person","age");
        /// //SQL: SELECT MAX(Person.age) FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Max(string tableName, string column)
        {
            return AddFunc(Func.Max(tableName, column));
        }

        /// <summary>
        /// Returns the minimum of the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Min("Person","score");
        /// //SQL: SELECT MIN(Person.score) FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">table column name</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Min(string tableName, string column)
        {
            return AddFunc(Func.Min(tableName, column));
        }

        /// <summary>
        /// Count a column
        /// <code>
        /// db.Find&lt;Person&gt;().Count("Person","id","intID");
        /// //SQL: SELECT COUNT(Person.id) AS intID FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">table column name</param>
        /// <param name="alias">A column alias</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Count(string tableName, string column, string alias)
        {
            return AddFunc(Func.Count(tableName, column, alias));
        }

        /// <summary>
        /// Sums up the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Sum("Person","salary","Total");
        /// //SQL: SELECT SUM(Person.salary) AS Total FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">table column name</param>
        /// <param name="alias">A column alias</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Sum(string tableName, string column, string alias)
        {
            return AddFunc(Func.Sum(tableName, column, alias));
        }

        /// <summary>
        /// Calculates the average of the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Avg("Person","height","a");
        /// //SQL: SELECT AVG(Person.height) AS a FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">table column name</param>
        /// <param name="alias">A column alias</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Avg(string tableName, string column, string alias)
        {
            return AddFunc(Func.Avg(tableName, column, alias));
        }

        /// <summary>
        /// Returns the maximum of the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Max("Person","age","MaxAge");
        /// //SQL: SELECT MAX(Person.age) AS MaxAge FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">table column name</param>
        /// <param name="alias">A column alias</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Max(string tableName, string column, string alias)
        {
            return AddFunc(Func.Max(tableName, column, alias));
        }

        /// <summary>
        /// Returns the minimum of the values of the referenced column.
        /// <code>
        /// db.Find&lt;Person&gt;().Min("Person","score","minT");
        /// //SQL: SELECT MIN(Person.score) AS minT FROM Person
        /// </code>
        /// </summary>
        /// <param name="tableName">table name in database</param>
        /// <param name="column">column name in database</param>
        /// <param name="alias">A column alias</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Min(string tableName, string column, string alias)
        {
            return AddFunc(Func.Min(tableName, column, alias));
        }

        /// <summary>
        /// Where columnName='value'
        /// </summary>
        /// <param name="columnName">直接查询表中的列名</param>
        /// <param name="value">列值</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Where(string columnName, object value)
        {
            where = new Where(this, new SimpleCriteria(Op.Equals, columnName, value));
            return this;
        }

        /// <summary>
        /// Where columnName [operator] [value]
        /// </summary>
        /// <param name="columnName">column name in database</param>
        /// <param name="op">operator</param>
        /// <param name="value">comparison value</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Where(string columnName, Op op, object value)
        {
            where = new Where(this, new SimpleCriteria(op, columnName, value));
            return this;
        }

        /// <summary>
        /// Where ICriteria
        /// </summary>
        /// <param name="criteria">Any criteria</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Where(ICriteria criteria)
        {
            where = new Where(this, criteria);
            return this;
        }

        /// <summary>
        /// Where tableName.columnName='value'
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <param name="columnName">column name in the table</param>
        /// <param name="value">comparison value</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Where(string tableName, string columnName, object value)
        {
            where = new Where(this, new SimpleCriteria(Op.Equals, tableName, columnName, value));
            return this;
        }

        /// <summary>
        /// Where tableName.columnName [Operator] [value]
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <param name="columnName">column name in the table</param>
        /// <param name="op">any operator，can be: =、!=、 like、>、>=、 &lt;&lt;、&lt;= 等</param>
        /// <param name="value">comparison value</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Where(string tableName, string columnName, Op op, object value)
        {
            where = new Where(this, new SimpleCriteria(op, tableName, columnName, value));
            return this;
        }

        /// <summary>
        /// Setzt die Where-Bedingung
        /// </summary>
        /// <param name="where">Where</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Where(Where where)
        {
            // Replaces any criteria set earlier, like the other overloads.
            this.where = where;
            return this;
        }

        /// <summary>
        /// Where Condition Object
        /// </summary>
        /// <param name="con">Condition</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Where(Condition con)
        {
            if (!con.Equals(null))
            {
                // A condition without a table name is qualified with this query's main table, so
                // its columns resolve against the mapped table.
                if (con.TableName == null || con.TableName.Trim().Length == 0)
                    con.TableName = MainTable;
            }
            // A condition built on another query carries its parameters in that query. They are
            // copied here before the condition is re-bound to this query; otherwise the
            // placeholders in its text would have no values when this query runs.
            if (!con.Query.Equals(this))
            {
                // AllKeys is a snapshot of the keys, so adding to this.parameters inside the loop
                // does not disturb the iteration.
                string[] keys = con.Query.parameters.AllKeys;
                foreach (string key in keys)
                {
                    this.parameters.Add(key, con.Query.parameters[key]);
                }
                // After re-binding, a later call with the same condition takes the equal branch
                // and does not copy the parameters again.
                con.Query = this;
            }
            // Stored apart from the where field, so a Condition does not replace a criteria set by
            // the other Where overloads.
            this.conditon = con;
            return this;
        }

        /// <summary>
        /// A string to filter the query. That string must reflect the full Where CLause without the WHERE keyword.
        /// </summary>
        /// <param name="filter">a string to filter the query, don't include the WHERE keyword.</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Filter(string filter)
        {
            // The text is handed to the filter parser as given, without the WHERE keyword. Its
            // values should come through AddParam rather than be written into the string.
            this.filterParser.Filter = filter;
            return this;
        }

        /// <summary>
        /// Fügt einen QueryParameter dem Query-Parameters hinzu:
        /// <code>
        /// string sql = "SELECT count(*) FROM report WHERE Type_Id = paratype";
        /// db.CreateQuery(sql);
        /// db.AddParam("paratype", 1); //paratype也可以直接用"?"代替
        /// </code>
        /// </summary>
        /// <remarks>使用参数会提供查询速度（因为使用了动态SQL语言）和安全保护（防止SQL注入）</remarks>
        /// <param name="parmaName">参数名</param>
        /// <param name="value">参数值</param>
        /// <returns>EntityQuery</returns>
        public EntityQuery AddParam(string parmaName, object value)
        {
            // Parameter names must match the placeholders in the SQL or filter text.
            this.parameters.Add(parmaName, value);
            return this;
        }

        /// <summary>
        /// Abfrageergebnis per Desc sortieren
        /// <code>
        /// db.Find&lt;Person&gt;().Desc("age");
        /// //对查询的结果以age字段作为desc排序
        /// </code>
        /// </summary>
        /// <param name="columns">sorting columns</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Desc(params string[] columns)
        {
            // The OrderBy is created on first use, so repeated Asc/Desc calls add to it in call
            // order. For example, Desc("age").Asc("name") sorts by age descending, then by name.
            if (this.orderBy == null)
            {
                this.orderBy = new OrderBy();
            }
            this.orderBy.Desc(columns);
            return this;
        }

        /// <summary>
        /// Abfrageergebnis per Asc sortieren
        /// <code>
        /// db.Find&lt;Person&gt;().Asc("age");
        /// //对查询的结果以age字段作为asc排序
        /// </code>
        /// </summary>
        /// <param name="columns">sorting columns</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery Asc(params string[] columns)
        {
            // Created lazily and shared with Desc, so ascending and descending columns keep the
            // order in which they were added.
            if (this.orderBy == null)
            {
                this.orderBy = new OrderBy();
            }
            this.orderBy.Asc(columns);
            return this;
        }

        /// <summary>
        /// set the columns for group...
        /// <code>
        /// db.Find&lt;Person&gt;().GroupBy("sex");
        /// //对查询的结果以sex字段（男、女）进行group
        /// </code>
        /// </summary>
        /// <param name="columns">group by columns</param>
        /// <returns>Current EntityQuery Object</returns>
        public EntityQuery GroupBy(params string[] columns)
        {
            // A new GroupBy replaces any grouping from an earlier call instead of extending it.
            this.groupBy = new GroupBy(columns);
            return this;
        }

        /// <summary>
        /// get a entity object
        /// <code>
        /// Person temp=(Person)db.Find&lt;Person&gt;().Where("name","gardeno").Get();
        /// // find Person where name='gardeno'
        /// </code>
        /// </summary>
        /// <returns>object Entity</returns>
        public Entity Get()
        {
            // Fills the entity this query was created from, not a new instance. Repeated calls
            // return the same reference with its values overwritten by the latest read.
            DataHelper.FillObjectByManaged(this.GetReader(), entity, true, true);
            return entity;
        }

        /// <summary>
        /// get a entity object by ID
        /// <code>
        /// Command temp = (Command)(db.Find&lt;Command&gt;().Where("id",4).Load());
        /// //or
        /// Command temp = (Command)(db.Find&lt;Command&gt;().Load(4));
        /// </code>
        /// </summary>
        /// <param name="keyValues">the object id value</param>
        public Entity Load(params object[] keyValues)
        {
            // Only the first key value is used and any further values are ignored. With no
            // arguments, the key already held in settings is used, for example one set through
            // Where("id",4).
            if (keyValues != null && keyValues.Length > 0)
            {
                // The key is set before GetReader builds the query, so the lookup uses it.
                this.ID = keyValues[0];
            }
            // Like Get, this fills and returns the query's own entity object.
            DataHelper.FillObjectByManaged(this.GetReader(), this.entity, true, true);
            return this.entity;
        }

        /// <summary>
        /// populate a collection by result of sql query
        /// the sql sentence is:<code>SELECT * FROM [TABLE][WHERE]</code>
        /// </summary>
        /// <returns>IList(Entity)</returns>
        public IList Find()
        {
            // The reader is always closed by PopulateList when it finishes.
            return this.PopulateList(this.GetReader(), true);
        }

        /// <summary>
        /// populate a collection with a sql DataReader strong
        /// </summary>
        /// <param name="dr">IDataReader</param>
        /// <returns>IList(Entity)</returns>
        public IList PopulateList(IDataReader dr)
        {
            return this.PopulateList(dr, true);
        }

        /// <summary>
        /// populate a collection with a sql DataReader strong
        /// </summary>
        /// <param name="dr">IDataReader</param>
        /// <param name="autoCloseReader">if true,the method will close the DataReader automatic</param>
        /// <returns>IList(Entity)</returns>
        public IList PopulateList(IDataReader dr, bool autoCloseReader)
        {
            // An empty result gives an empty list, not null.
            IList list = new ArrayList();
            try
            {
                while (dr.Read()) 
                {
                    // A fresh instance per row keeps the items independent. Filling the query's
                    // own entity here would make every list item the same object.
                    Entity item = entity.NewInstance();
                    DataHelper.FillObject(dr, item, false);
                    list.Add(item);
                }
            }
            finally
            {
                // This runs even if Read or FillObject throws, so the reader is released when
                // autoCloseReader is true. With false, the caller owns the reader and must close
                // it.
                if (autoCloseReader)
                    this.Db.CloseReader(ref dr);
            }
            return list;
        }

        /// <summary>
        /// populate a collection with a DataTable
        /// </summary>
        /// <param name="tb">the DatTable</param>
        /// <returns>IList(Entity)</returns>
        public IList PopulateList(DataTable tb)
        {
            // A null table gives null, and a table with no rows gives an empty list.
            if (tb == null || tb.Rows.Count < 0) return null;
            IList list = new ArrayList();
            try
            {
                foreach (DataRow row in tb.Rows)
                {
                    // A new instance for each row, for the same reason as in the reader overload.
                    Entity item = entity.NewInstance();
                    DataHelper.FillObject(row, item);
                    list.Add(item);
                }
            }
            finally
            {
                // The caller's table is disposed after it is read, even on failure, so it should
                // not be used after this call.
                tb.Dispose();
            }
            return list;
        }
    }
}
