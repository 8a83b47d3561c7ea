/*
 * Maps one database table or view to an object whose column values live in a name-keyed map, and
 * runs loads, saves, deletes, counts and paged lists through a Query built for that record.
 * Construction picks a database manager, builds the query, takes the table schema from it and
 * fills every column with a type default, leaving the record new and clean. Loading clears the
 * maps, copies non-null fields in, and marks the record clean; SetValue marks it dirty and records
 * the column in the dirty map. One-to-many relations are registered in a static table keyed by
 * type and property name, and GetMany resolves and caches them per instance.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using NDO.Common;
using NDO.Common.Log;
using NDO.Driver;

namespace NDO
{
	/// <summary>
	/// 提供ActiveRecord模式的实现
	/// </summary>
    public class ActiveRecord
	{
		/// <summary>
		/// Used by the static FindById and DeleteById methods to record the exceptions they catch
		/// and turn into null or -1.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(ActiveRecord));
		
		private string tableName;
		private BasicTableSchema table;
		/// <summary>
		/// Column name to the last non-null value given through SetValue or the ID setter since the
		/// last clear; SetDefaults and every Load clear it, so after a load it holds only later
		/// edits.
		/// </summary>
		internal IDictionary dirtyColumnSettings = new Hashtable();
		/// <summary>
		/// Init replaces a null manager with NDOManager.Instance, and readers opened here are
		/// closed through this manager.
		/// </summary>
		internal INDOManager Db = null;
		internal DBDriver driver = null;
		/// <summary>
		/// Built once per instance in Init and bound to this record; LoadByKey and Delete(id) add
		/// their Where to this same object.
		/// </summary>
		protected Query query = null;
		internal bool IsView = false;
		//实体的属性所在的表的关系如果是一对多，缓存起来,以便下次用到的时候可以直接取出来
		//不用重复加载
		private IDictionary relationValues = new Hashtable();
		private bool IsLoaded = false;
		/// <summary>
		/// Starts true. Load and LoadByKey set it false, then back to true when no row is found;
		/// Save sets it false after running, which decides whether the next Save inserts or
		/// updates.
		/// </summary>
		private bool isNew = true;
		private bool isDirty = false;
		/// <summary>
		/// Current column values by name; SetValue and the loads write it, while GetValue and the
		/// indexer read it.
		/// </summary>
		protected internal Map settings = new Map();
		//注册一对多的关系，这些关系保存在这个hashtable中，当加载这样的关系时，自动从这个hashtable中查找，找到
		//这样就可以按照这个关系进行查询了,这个变量存储的东西应该是全局唯一的，所以加上了static
		//需要加同步，因为HasMany和ActiveRecord类的初始化发生在不同的线程中
		internal static IDictionary hasManys = Hashtable.Synchronized(new Hashtable());
		
		#region ActiveRecord模式 构造子
		/// <summary>
		/// 初始化ActiveRecord
		/// </summary>
		/// <param name="tableName">与此ActiveRecord对象所对应的表</param>
		protected void Init(string tableName)
		{
            Init(tableName, NDOManager.Instance);
		}
        
		/// <summary>
		/// 初始化ActiveRecord
		/// </summary>
		/// <param name="tableName">与此ActiveRecord对象所对应的表</param>
        /// <param name="db">db</param>
        protected void Init(string tableName,INDOManager db)
		{
            // Db is settled first because driver comes from it; table and IsView are read off the
            // freshly built query, so SetDefaults, which walks table.Columns, must run after them.
            // The record ends new, so a first Save inserts.
            Db = (db == null) ? NDOManager.Instance : db;
            driver = Db.Driver;
			this.TableName = tableName;
			query = new ARQuery(this);
			table = query.table;
			IsView = query.IsView;
			SetDefaults();
			MarkNew();
		}
		
		/// <summary>
		/// 建立一个以类名为表名的ActiveRecord对象，如果数据库中的表的名称与类的名称不同，调用者需要继承本类，并
		/// 在构造子中显式的调用<see cref="Init(string)"/>方法
		/// </summary>
		public ActiveRecord()
		{
			// The table name is the runtime type name, so a subclass named Customer maps to a
			// table named Customer.
			Init(this.GetType().Name);
		}
		
        /// <summary>
		/// 建立一个以类名为表名、使用指定数据库管理器的ActiveRecord对象
		/// </summary>
        /// <param name="db">db</param>
		public ActiveRecord(INDOManager db)
		{
            Init(this.GetType().Name, db);
		}
        
		/// <summary>
		/// 建立一个以传入的表名为名的ActiveRecord对象，此构造子为作为父类提供
		/// </summary>
		public ActiveRecord(string tableName)
		{
			Init(tableName);
		}
        
        public ActiveRecord(string tableName, INDOManager db)
		{
            Init(tableName, db);
		}

        public ActiveRecord(string tableName, string connectionString)
        {
            // Takes the manager for the given connection string instead of the shared default one.
            Init(tableName, NDOManager.GetInstance(connectionString));
        }
        
        /// <summary>
		/// 根据column的数据类型设置默认值
		/// </summary>
		protected void SetDefaults()
		{
			// Every column gets a type default through SetValue, which marks the record dirty and
			// fills the dirty map; the two lines after the loop undo that, so a fresh record shows
			// no pending changes. For example, a string column starts as an empty string and a
			// DateTime column as 1900-01-01.
			for(int i=0;i<table.Columns.Count;i++)
			{
				SetValue(table.Columns[i].Name, GetDefaultValue(table.Columns[i]));
			}
			isDirty=false;
			dirtyColumnSettings.Clear();		
		}
        
		#endregion
		
		#region NewInstance()
        /// <summary>
        ///  NewInstance
        /// </summary>
        /// <returns></returns>
		protected virtual ActiveRecord NewInstance()
		{
            // The PopulateList methods call this once per row to make the record that row is
            // loaded into. The base version returns a plain ActiveRecord on the same table and
            // manager, so rows come back as that type unless a derived class overrides this.
            return new ActiveRecord(tableName, Db);
		}
		#endregion
		
		#region RegisteHasMany
		/// <summary>
		/// The key of a relation in hasManys: the registering type and the property name.
		/// </summary>
		private static string HasManyKey(Type type, string propertyName)
		{
			// For type Demo.Customer and property Orders the key is "Demo.Customer.Orders".
			return type.FullName + "." + propertyName;
		}

        /// <summary>
        /// 注册HasMany
        /// </summary>
        /// <param name="propertyName">属性名</param>
        /// <param name="type">类型</param>
        /// <param name="column">字段名</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected static void RegisteHasMany(string propertyName, Type type, string column)
		{
			ArgumentValidation.CheckForEmptyString(propertyName, "propertyName");
			ArgumentValidation.CheckForNullReference(type, "type");
			
			if (!type.IsSubclassOf(typeof(ActiveRecord)))
			{
				throw new NotSupportedException(type.Name + " 不是有效的NDO.Entity 类型!");
			}

			HasMany hasManyObj = new HasMany();
			hasManyObj.PropertyName = propertyName;
			hasManyObj.type = type;
			hasManyObj.column = column;
			
			// hasManys is static and shared by every entity type, keyed by the registering type and
			// the property name, so two types may use the same name. Registering it twice from one
			// type throws ArgumentException from Hashtable.Add.
			lock (hasManys)
			{
				hasManys.Add(HasManyKey(new StackFrame(1).GetMethod().DeclaringType, propertyName), hasManyObj);
			}
		}

        /// <summary>
        /// RegisteHasMany
        /// </summary>
        /// <param name="propertyName">属性名</param>
        /// <param name="type">类型</param>
        /// <param name="column">字段名</param>
        /// <param name="orderBy">orderBy</param>
        /// <param name="filter">filter</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static void RegisteHasMany(string propertyName, Type type, string column, string orderBy,
            string filter)
        {
            // Runs the same checks and registration as the shorter overload, keyed by the calling
            // type through stack frame 1.
            ArgumentValidation
                .CheckForEmptyString(propertyName, "propertyName");
            ArgumentValidation
                .CheckForNullReference(type, "type");
            if (!type.IsSubclassOf(typeof(ActiveRecord)))
            {
                throw new NotSupportedException(
                    type.Name + " 不是有效的NDO.Entity 类型!");
            }
            
            HasMany hasManyObj = new HasMany();
            hasManyObj.PropertyName = propertyName;
            hasManyObj.type = type;
            hasManyObj.column = column;
            
            lock (hasManys)
            {
                // A duplicate key throws here, before orderBy and filter are stored.
                hasManys.Add(HasManyKey(new StackFrame(1).GetMethod().DeclaringType, propertyName), hasManyObj);
            }
            // HasMany is a reference type, as the as-cast in GetMany requires, so setting orderBy
            // and filter after Add still changes the registered object. Null or whitespace-only
            // values leave them unset, and GetMany then adds no ordering or extra filter.
            if (orderBy != null && orderBy.Trim() != "")
            {
                hasManyObj.orderBy = orderBy;
            }
            if (filter != null && filter.Trim() != "")
            {
                hasManyObj.filter = filter;
            }
        }
        #endregion

        #region GetMany
        /// <summary>
        /// 提供调用者加载实体属性所在的表和当前实体的表之间的关系为一对多的情况下，
        /// 批量取出的实体，以此避免N+1性能的问题
        /// </summary>
        /// <param name="propertyName">实体属性对象名</param>
        /// <returns>所有关联的实体列表</returns>
        protected IList GetMany(string propertyName)
		{
			// Cached per instance by property name: after the first call the same list is returned
			// without a query, even if the rows have changed since.
			if (relationValues.Contains(propertyName))
			{
				return relationValues[propertyName] as IList;
			}

			IList result = null;
			
			// Registered by this type or by one it derives from.
			HasMany hasManyObj = null;
			// Walks from the runtime type up through its base types, so a relation registered by a
			// parent class is found for a derived instance; the nearest registration wins.
			for (Type t = GetType(); hasManyObj == null && t != null; t = t.BaseType)
				hasManyObj = hasManys[HasManyKey(t, propertyName)] as HasMany;
			
			// This record is used only for its TableName, and the child type needs a public
			// parameterless constructor for Activator.CreateInstance. The query built next is
			// separate from this record's own query.
			ActiveRecord tempRecord = Activator.CreateInstance(hasManyObj.Type) as ActiveRecord;
			Query query = new Query(tempRecord.TableName);
			// Child rows are matched where the registered column equals this record's primary key
			// value. A Filter hides a Where, so a registered filter carries the key match too.
			if (hasManyObj.filter != null)
			{
				// With column OrderId and filter "Status = 1" the text becomes "OrderId = @OrderId
				// AND (Status = 1)", with @OrderId bound to this record's ID.
				query.Filter(hasManyObj.column + " = @" + hasManyObj.column + " AND (" + hasManyObj.filter + ")").AddParam(hasManyObj.column, ID);
			}
			else
			{
				query.Where(hasManyObj.column, ID);
			}
			if(hasManyObj.orderBy!=null && hasManyObj.orderBy.Trim()!="")
			{
				query.orderBy = new OrderBy(hasManyObj.orderBy);
			}
			// Each row becomes an instance of the registered type through the static PopulateList,
			// which also closes the reader.
			result = PopulateList(query.GetReader(),hasManyObj.type);
			//缓存此关系
			relationValues[propertyName] = result;
			return result;
		}
		#endregion

        #region void UpdateCheck()
        /// <summary>
        /// Save, Update and every Delete call this first, so a write through a view fails with a
        /// plain Exception before the query is asked to run anything.
        /// </summary>
        private void UpdateCheck()
        {
            if (query.IsView)
            {
                throw new Exception("不能对视图进行更新操作！");
            }
        }
        #endregion
        
		#region public Condition NewCondition(string columnName)
		/// <summary>
		/// 新建一个查询条件，用来建立复杂的条件查询
		/// 减少创建条件对象时候的代码量，并且处理了引用查询对象的
		/// 地方，使得在条件语句的连接上，不会有混淆
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <returns>condition实例</returns>
		public Condition NewCondition(string columnName)
		{
			// Binds the condition to this record's query and table name, so conditions joined from
			// it refer to the same query.
			Condition con = new Condition(tableName, columnName);
			con.Query = query;
			return con;
		}
		
		/// <summary>
		/// 当需要高级的查询时，可以使用这个属性得到用来操作数据库的Query对象，Query对象最终是用来产生SQL语句
		/// </summary>
		public Query Query
		{
			get { return query; }
		}
		#endregion
		
		#region public string Inspect()
		/// <summary>
		/// 将本对象中的Column全部打印出来，主要用于测试， 使用HTML作为输出格式
		/// </summary>
		public string Inspect()
		{
			return Inspect(true);
		}
		
		/// <summary>
		/// 将本对象中的Column全部打印出来，主要用于测试
		/// </summary>
		/// <param name="useHtml">是否使用HTML作为输出</param>
		public string Inspect(bool useHtml)
		{
			// Lists every schema column in schema order with its current value, or NULL where none
			// is stored; useHtml picks between an HTML table and text lines ended by \r\n.
			StringBuilder sb = new StringBuilder();
			String output = "";
			if(useHtml)
			{
				sb.Append("<table><tr><td colspan=2><h3>"+this.Table.Name+" Inspection</h3></td></tr>");
				for(int i=0;i<table.Columns.Count;i++)
				{
					Object val = GetValue(table.Columns[i].Name);
					String s = (val==null) ?"NULL":val.ToString();
					sb.Append("<tr><td><b>" + table.Columns[i].Name + "</b></td><td>" +s+ "</td></tr>");
				}
				sb.Append("</table>");
				output=sb.ToString();
			}else{
				sb.Append("#################"+this.Table.Name+" Inspection ####################\r\n");
				for(int i=0;i<table.Columns.Count;i++)
				{
					Object val = GetValue(table.Columns[i].Name);
					String s = (val==null) ?"NULL":val.ToString();
					sb.Append(table.Columns[i].Name + ": " +s + "\r\n");
				}
				sb.Append("#############################################################################\r\n");
				output=sb.ToString();
			}
			return output;
		}

		/// <summary>
		/// Lists only dirtyColumnSettings, so right after construction or a load it shows just the
		/// banner or an empty table; entries appear as SetValue or ID assignments are made.
		/// </summary>
		public string InspectDirtyColumn(bool useHtml)
		{
			StringBuilder sb = new StringBuilder();
			String output = "";
			if(useHtml)
			{
				sb.Append("<table><tr><td colspan=2><h3>"+this.Table.Name+" Dirty Columns Inspection</h3></td></tr>");
				foreach(DictionaryEntry entry in dirtyColumnSettings)
				{
					sb.Append("<tr><td><b>" + entry.Key.ToString() + "</b></td><td>" + entry.Value.ToString() + "</td></tr>");
				}
				sb.Append("</table>");
				output=sb.ToString();
			}
			else
			{
				sb.Append("#################"+this.Table.Name+"  Dirty Columns Inspection ####################\r\n");
				foreach(DictionaryEntry entry in dirtyColumnSettings)
				{
					sb.Append(entry.Key.ToString() + ": " + entry.Value.ToString() + "\r\n");
				}				
				
				sb.Append("#############################################################################\r\n");
				output=sb.ToString();
			}
			return output;
		}
		#endregion
		
		#region protected bool IsNew
		/// <summary>
		/// 指示此实例是否是一个新的记录
		/// </summary>
		protected internal bool IsNew
		{
			get { return isNew; }
		}
		#endregion
		
		#region protected bool IsDirty
		/// <summary>
		/// 指示此实例是否已经被修改了，需要保存到数据库中
		/// </summary>
		protected internal bool IsDirty
		{
			// Set by any non-null SetValue or ID assignment and cleared by the loads and
			// SetDefaults.
			get { return isDirty; }
		}
		#endregion
		
		#region MarkNew... 系方法 
		/// <summary>
		/// 标记实例为新的
		/// </summary>
		void MarkNew()
		{
			isNew=true;
		}
		
		/// <summary>
		/// 标记一个实例为旧的
		/// </summary>
		void MarkOld()
		{
			isNew=false;
		}
		
		/// <summary>
		/// 标记一个实例为需要保存的
		/// </summary>
		void MarkDirty()
		{
			isDirty=true;
		}
		
		/// <summary>
		/// 标记一个实例为未更改的
		/// </summary>
		void MarkClean()
		{
			isDirty=false;
		}
		#endregion
		
		#region TableName和Table 属性
		/// <summary>
		/// 此实例对应的表
		/// </summary>
		public string TableName
		{
			get { return tableName; }
			set { tableName = value; }
		}
		
        /// <summary>
        /// 获得默认值
        /// </summary>
        /// <param name="column">列</param>
        /// <returns>默认值</returns>
		public static object GetDefaultValue(BaseColumnSchema column)
		{
			object o;
			
			// String types get an empty string, Date and DateTime get 1900-01-01, Boolean gets
			// false and Guid gets a fresh Guid.NewGuid(), so each new record has its own Guid.
			// Every other DbType, numeric or not, gets a boxed Int32 0.
			switch (column.DbType)
			{
				case DbType.AnsiString:
				case DbType.AnsiStringFixedLength:
				case DbType.String:
				case DbType.StringFixedLength:
					o=String.Empty;
					break;
				case DbType.Date:
				case DbType.DateTime:
					o=new DateTime(1900,1,1);
					break;
				case DbType.Boolean:
					o=false;
					break;
				case DbType.Guid:
					o=Guid.NewGuid();
					break;
				default:
					o=0;
					break;
			}
			return o;
		}

        ///<summary>
        /// 获得默认值
        ///</summary>
        ///<param name="columnName">列名</param>
        ///<returns>默认值</returns>
		public object GetDefaultValue(string columnName)
		{
			// Looks the column up by name in this record's schema.
			return ActiveRecord.GetDefaultValue(table.Columns[columnName]);
		}

		/// <summary>
		/// 此实例对应的表结构
		/// </summary>
		public BasicTableSchema Table
		{
			get { return table; }
			set { table = value; }
		}
		#endregion

		#region SetValue GetValue
		
        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="columnName">列名称</param>
        /// <param name="oValue">值</param>
		public void SetValue(string columnName, object oValue)
		{
			// A null value is ignored altogether: the column keeps its old value and the record is
			// not marked dirty, so a column cannot be set to null this way.
			if (oValue != null)
			{
				MarkDirty();
				settings[columnName] = oValue;
				// A column set again keeps its latest value. The map is cleared only in
				// SetDefaults and the Load methods.
				dirtyColumnSettings[columnName] = oValue;
			}
		}
		
		/// <summary>
		/// 取列的值
		/// </summary>
		/// <param name="columnName">列名称</param>
		/// <returns></returns>
		public object GetValue(string columnName)
		{
			// Reads straight from settings; a column left out by a load because its field was
			// DBNull or null has no entry here.
			return settings[columnName];
		}
		
		/// <summary>
		/// Writes go through SetValue and so ignore null; reads match GetValue.
		/// </summary>
		public object this[string columnName]
		{
			get { return settings[columnName]; }
			set { SetValue(columnName, value); }
		}
		#endregion
		
		#region ID属性
		
		/// <summary>
		/// 主键值
		/// </summary>
		public object ID
		{
			// Only the first key column is used, so on a composite key ID gets and sets just that
			// column. Table must be a TableSchema for the casts in both helpers to succeed.
			get { return GetPrimaryKeyValue(); }
			set { SetPrimaryKey(value); }
		}
		
		/// <summary>
		/// Like SetValue, a null ID is ignored and leaves the record's dirty state unchanged.
		/// </summary>
		private void SetPrimaryKey(object oValue)
		{
			if (oValue != null)
			{
				MarkDirty();
				settings[((TableSchema)Table).key.Columns[0].Name] = oValue;
				dirtyColumnSettings[((TableSchema)Table).key.Columns[0].Name] = oValue;
			}
		}
		
		private object GetPrimaryKeyValue()
		{
			return settings[((TableSchema)Table).Key.Columns[0].Name];
		}
		#endregion
		
		#region 从数据库装载数据
		/// <summary>
        /// 装载数据
        /// </summary>
		public void Load()
		{
			// The record is marked old before reading, so a found row leaves it old; with no row
			// it goes back to new and a later Save inserts. The reader comes from this record's
			// current query, so whatever conditions it holds pick the row.
			MarkOld();
			
            IDataReader dr = null;
			try
			{
                dr = GetReader();
	            if (dr.Read())
	            {
	               Load(dr);
	            }
	            else
	            {
	            	MarkNew();
	            }
			}
	        finally
	        {
	            // If GetReader throws, dr is still null and the original exception goes on.
	            if (dr != null) dr.Close();
	        }
		}
		
		/// <summary>
        /// 根据主键加载数据
        /// </summary>
		/// <param name="key">主键值</param>
		public void LoadByKey(object key)
		{
			// Views are refused before any state changes. The key is matched against the first
			// primary key column only, and a missing row leaves the record new with the values it
			// already had.
			if (query.IsView)
            {
                throw new Exception("不能对视图进行LoadByKey操作！");
            }
		    MarkOld();
            IDataReader dr = null; 
			try
			{
                query.Where(((TableSchema)Table).key.Columns[0].Name, key);
                dr = query.GetReader();
	            if (dr.Read())
	            {
	               Load(dr);
	            }
	            else
	            {
	            	MarkNew();
	            }
				
			}
	        finally
	        {
	            if (dr != null) dr.Close();
	        }
		}
		
		/// <summary>
		/// Reads only the reader's current row and never advances it, which lets PopulateList call
		/// it once per Read. Because settings is emptied first, a column whose field is DBNull ends
		/// with no value instead of its previous one. SetValue marks each field dirty, so the dirty
		/// map is cleared again and the record marked clean once all fields are in. This does not
		/// change isNew.
		/// </summary>
		protected void Load(IDataReader dr, bool autoCloseReader)
		{
			dirtyColumnSettings.Clear();
			//每输入一次时都先清空settings，已确保每一次输入的数据都包含数据库表中所有的字段给对象的属性赋值
	    	settings.Clear();
            try
            {
                try
                {
                    // Each field is matched to the schema column of that name, whatever its case,
                    // and stored under the column's own name, so a partial or reordered select
                    // still fills the right keys. A field the table lacks keeps the reader's name.
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        if (!dr.IsDBNull(i))
                        {
                            BaseColumnSchema column = this.Table.Columns[dr.GetName(i)];
                            SetValue(column != null ? column.Name : dr.GetName(i), dr[i]);
                        }
                    }
                }
                catch (Exception)
                {
                    // A field that cannot be read fails the load, so a partly filled record is not
                    // taken for a loaded one.
                    throw;
                }
            }
            finally
            {
                // PopulateList passes false so it can keep reading the same reader; otherwise the
                // reader is closed through Db even when a field read throws.
                if (autoCloseReader)
                {
                    Db.CloseReader(ref dr);
                }
            }
			dirtyColumnSettings.Clear();
			IsLoaded = true;
			MarkClean();
		}
		
		public void Load(IDataReader dr)
		{
			Load(dr, true);
		}
		
        /// <summary>
        /// 从数据表的第一行装载数据
        /// </summary>
        /// <param name="tbl">数据表</param>
		public void Load(DataTable tbl)
		{
			// Only the first row is used; an empty table leaves the record as it was.
			if (tbl.Rows.Count > 0)
			{
				DataRow dr = tbl.Rows[0];
				Load(dr);
				IsLoaded = true;
			}
		}
		
        /// <summary>
        /// 从数据行装载数据
        /// </summary>
        /// <param name="dr">数据行</param>
		public void Load(DataRow dr)
		{
			// Walks the schema columns rather than the row's columns, so extra row columns are
			// ignored, while DataRow.IsNull(string) throws ArgumentException for a schema column
			// the row lacks. Like the reader overloads it leaves isNew unchanged; only Load() and
			// LoadByKey mark the record old.
			settings.Clear();
			dirtyColumnSettings.Clear();
			for (int i = 0; i < table.Columns.Count; i++)
	        {
	            BaseColumnSchema column = table.Columns[i];
	            if (!dr.IsNull(column.Name))
	            {
	                SetValue(table.Columns[i].Name, dr[table.Columns[i].Name]);
	            }
	        }
	        dirtyColumnSettings.Clear();	        
	        IsLoaded = true;
			MarkClean();
		}
		#endregion
		#region GetDataTable
		
        /// <summary>
        /// 返回当前查询所对应结果集中的数据行/资料行
        /// </summary>
        /// <returns></returns>
		public DataTable GetDataTable()
		{
			return query.GetDataTable();
		}
		#endregion
		
		#region GetDataSet
		/// <summary>
		/// 返回数据集
		/// </summary>
		/// <returns></returns>
		public DataSet GetDataSet()
		{
			return query.GetDataSet();
		}

        ///<summary>
        /// 返回数据集
        ///</summary>
        ///<param name="currentPageIndex">当前页码</param>
        ///<param name="pageSize">每页显示记录数</param>
        ///<returns></returns>
        public DataSet GetDataSet(int currentPageIndex, int pageSize)
		{
			return query.GetDataSet(currentPageIndex, pageSize);
		}
		#endregion
		
		#region GetReader
		/// <summary>
		/// 返回数据读取器
		/// </summary>
		/// <returns>IDataReader</returns>
		public IDataReader GetReader()
		{
			// Returns an open reader that the caller must close, as Load() does and as
			// PopulateList does for Find().
			return query.GetReader();
		}
		
        ///<summary>
        /// 返回数据读取器
        ///</summary>
        ///<param name="currentPageIndex">当前页码</param>
        ///<param name="pageSize">每页显示记录数</param>
        ///<returns>IDataReader</returns>
		public IDataReader GetReader(int currentPageIndex, int pageSize)
		{
			return query.GetReader(currentPageIndex, pageSize);
		}
		#endregion
		
		#region Find
        
		/// <summary>
		/// 按照当前指定的逻辑代码来得到一个实体实例的列表
		/// </summary>
        /// <param name="currentPageIndex">当前页码</param>
        /// <param name="pageSize">每页显示记录数</param>
		/// <returns>一个包含具体类型的IList</returns>
        public IList Find(int currentPageIndex, int pageSize)
        {
            // Each row becomes a NewInstance record and the reader is closed afterwards; unlike
            // ListPage, no total count is read.
            return PopulateList(query.GetReader(currentPageIndex, pageSize));
        }
		#endregion

        #region private int GetRowCount(IDataReader reader)
        /// <summary>
        /// Expects a second result set whose first row's first field holds the total, and reaches
        /// it after PopulateList has consumed the rows; the reader is closed here. A null or DBNull
        /// total gives -1; otherwise the value is parsed from its text, so a total of 42 returns
        /// 42.
        /// </summary>
        private long GetRowCount(IDataReader reader)
        {
            reader.NextResult();
            reader.Read();
            object rowCountObj = reader.GetValue(0);
            Db.CloseReader(ref reader);
            if ((rowCountObj != null) && (rowCountObj != DBNull.Value))
            {
                return Int64.Parse(rowCountObj.ToString());
            }

            return -1;
        }
        #endregion

        #region ListPage
        /// <summary>
        /// 分页查询 list
        /// </summary>
        /// <param name="currentPageIndex">当前页码</param>
        /// <param name="pageSize">每页显示记录数</param>
        /// <returns></returns>
        public IPaginatedPage ListPage(int currentPageIndex, int pageSize)
        {
            IDataReader _reader = null;
            try
            {
                // Stays -1 when no count is found.
                long totalRows = -1;

                // When the dialect reports SupportsIdentitySelectInInsert, the count is read from
                // the same reader. Otherwise a separate COUNT runs first, while the query still
                // holds its restriction, because one connection may not allow a second open reader.
                if (!driver.Dialect.SupportsIdentitySelectInInsert)
                {
                    totalRows = query.CountPageRows();
                }
                _reader = query.GetReader(currentPageIndex, pageSize);
                // The reader is left open because, on the SupportsIdentitySelectInInsert path,
                // GetRowCount still needs it for the next result set.
                IList result = PopulateList(_reader, false);

                if (driver.Dialect.SupportsIdentitySelectInInsert)
                {
                    totalRows = GetRowCount(_reader);
                }
                
                return new ListPage(result, totalRows,
                    currentPageIndex, pageSize);
            }
            finally
            {
                // GetRowCount already closes the reader, so this only closes it when the other
                // path or an exception left it open.
                if (_reader != null && _reader.IsClosed == false)
                {
                    Db.CloseReader(ref _reader);
                }
            }
        }

        /// <summary>
        /// 当前显示页码
        /// </summary>
        protected int CurrentPageIndex
        {
            get
            {
                // Reads the page parameter of the current web request. With no HttpContext, or a
                // missing, blank or unparsable value, the result is 0, so ?page=3 gives 3 and
                // ?page=abc gives 0.
                int result = 0;
                if (System.Web.HttpContext.Current != null)
                {
                    if (System.Web.HttpContext.Current.Request["page"] != null &&
                        System.Web.HttpContext.Current.Request["page"].Trim() != ""
                        )
                    {
                        try
                        {
                            result =
                                Int32.Parse(System.Web.HttpContext.
                                                Current.Request["page"]);
                        }
                        catch
                        {
                            result = 0;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 分页查询 list
        /// </summary>
        /// <param name="pageSize">每页显示记录数</param>
        /// <returns>结果集list</returns>
        public IPaginatedPage ListPage(int pageSize)
        {
            // Outside a web request this always asks for page 0.
            return ListPage(CurrentPageIndex, pageSize);
        }
        #endregion

        #region Find 查询返回列表
        /// <summary>
        /// Find
        /// </summary>
        /// <returns>IList</returns>
        public IList Find()
        {
            // Runs the current query without paging and closes the reader after filling the list.
            return PopulateList(GetReader());
        }
        #endregion
        
		#region PopulateList
		/// <summary>
		/// 填充list
		/// </summary>
		/// <param name="dr">IDataReader</param>
        /// <returns>IList</returns>
		public IList PopulateList(IDataReader dr)
		{
			return PopulateList(dr, true);
		}

        /// <summary>
        /// 填充list
        /// </summary>
        /// <param name="dr">IDataReader</param>
        /// <param name="autoCloseReader">是否自动关闭reader</param>
        /// <returns>IList</returns>
        public IList PopulateList(IDataReader dr, bool autoCloseReader)
        {
            // An empty reader gives an empty list, not null. Each record is made by NewInstance,
            // so its type comes from this instance's override.
            IList result = new ArrayList();
            try
            {
                while (dr.Read())
                {
                    ActiveRecord ent = NewInstance();
                    ent.Load(dr, false);
                    result.Add(ent);
                }
            }
            finally
            {
                if (autoCloseReader)
                {
                    Db.CloseReader(ref dr);
                }
            }
            return result;
        }
	
        /// <summary>
		/// 填充list
		/// </summary>
		/// <param name="tb">DataTable</param>
        /// <returns>IList</returns>
        public IList PopulateList(DataTable tb)
		{
			// A null table gives null. The table is disposed once the list is filled, so callers
			// should not use it afterwards.
			if ((tb == null)||(tb.Rows.Count<0))
			{
				return null;
			}
			IList result=new ArrayList();
		    try
		    {
		        foreach (DataRow dr in tb.Rows)
		        {
		            ActiveRecord ent = NewInstance();
		            // With the base NewInstance each record stays new after Load(DataRow), so a
		            // Save on it inserts.
		            ent.Load(dr);
		            result.Add(ent);
		        }
		    }
		    finally
		    {
		        tb.Dispose();
		    }
		    return result;
		}
        #endregion
        
        /// <summary>
        /// 填充指定实体类型的list
        /// </summary>
        /// <param name="dr">IDataReader</param>
        /// <param name="type">实体类型</param>
        /// <param name="autoCloseReader">是否自动关闭reader</param>
        /// <returns>IList</returns>
        public static IList PopulateList(IDataReader dr, Type type, bool autoCloseReader)
        {
            // The type must derive from ActiveRecord and have a public parameterless constructor.
            // One prototype is created only to call its NewInstance per row and to close the
            // reader through its manager, so rows take the type's override of NewInstance.
            ArgumentValidation.CheckForNullReference(type, "type");			
            if (!type.IsSubclassOf(typeof(ActiveRecord)))
            {
                throw new NotSupportedException(type.Name + " 不是有效的NDO.Entity 类型!");
            }

            ActiveRecord ent = Activator.CreateInstance(type) as ActiveRecord;
		    IList result=new ArrayList();
		    try
		    {
		        while (dr.Read())
		        {
                    ActiveRecord theEnt = ent.NewInstance();
		            theEnt.Load(dr, false);
		            result.Add(theEnt);
		        }
		    }
		    finally
		    {
                if (autoCloseReader)
                {
                    ent.Db.CloseReader(ref dr);
                }
		    }
		    return result;
        }

        public static IList PopulateList(IDataReader dr, Type type)
        {
            return PopulateList(dr, type, true);
        }
        		
		#region Save
		
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <returns></returns>
		public int Save()
		{
		    // IsNew picks Insert or Update; marking the record old afterwards makes a second Save
		    // update the same row.
		    UpdateCheck();
		    int result = -1;
		    //执行完之后马上标志为旧
			if (IsNew)
		    {
                result = query.Insert();
		    }
			else
			{
			    result = query.Update();
			}
			MarkOld();
		    return result;
		}

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <returns></returns>
        public int Update()
        {
            // Always issues an update, even for a record that is still new.
            UpdateCheck();
            int result = -1;
            //执行完之后马上标志为旧
            result = query.Update();
            MarkOld();
            return result;
        }
		#endregion
		
		#region Delete
		
        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
		public int Delete()
		{
		    UpdateCheck();
		    // The rows removed are chosen by this record's query.
		    return query.Delete();
        }
		
		/// <summary>
		/// 删除数据
		/// </summary>
		/// <param name="id">主键值</param>
		/// <returns></returns>
		public int Delete(object id)
		{
		    UpdateCheck();
		    // Adds a first-key-column condition to this record's own query before deleting.
		    return query.Where(((TableSchema)Table).key.Columns[0].Name, id).Delete();
		}

        /// <summary>
        /// 删除全部数据
        /// </summary>
        /// <returns></returns>
		public int DeleteAll()
		{
		    UpdateCheck();
		    return query.DeleteAll();
		}
		#endregion
        
		#region Count
		/// <summary>
		/// 返回与指定条件或会话对象中的动态查询条件相匹配的记录总数.
		/// 如果会话对象中有动态创建的查询条件,结果将只会包含与查询条件匹配的记录.
		/// 如果调用此方法时不带任何参数,它将返回所有的记录总数.
		/// </summary>
		public long Count()
		{
			// Counts with the conditions currently held by this record's query.
			return query.Count();
		}		
		#endregion

        #region Get 返回 ActiveRecord 类型或其派生类对象
        /// <summary>
        /// Get ActiveRecord 类型或其派生类对象
        /// </summary>
        /// <param name="targetType">类型</param>
        /// <param name="id">主键值</param>
        /// <returns>ActiveRecord 类型或其派生类对象</returns>
        public static object FindById(Type targetType, object id)
        {
            // The type check runs outside the try, so a non-ActiveRecord type throws
            // ActiveRecordException to the caller; any failure while creating or loading is logged
            // and gives null. A key with no matching row still returns a record, left new with its
            // defaults.
            ActiveRecord.EnsureInitialized(targetType);
            try
            {
                ActiveRecord ent = Activator.
                                            CreateInstance(targetType) as
                                   ActiveRecord;
                ent.LoadByKey(id);
                return ent;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return null;
            }
        }
        #endregion

        #region Get 返回 ActiveRecord 类型或其派生类对象
        /// <summary>
        /// Get ActiveRecord 类型或其派生类对象
        /// </summary>
        /// <param name="tableName">数据库中的表名</param>
        /// <param name="id">主键值</param>
        /// <returns>ActiveRecord 类型或其派生类对象</returns>
        public static object FindById(string tableName, object id)
        {
            try
            {
                // Uses the default manager on the named table; errors are logged and turn into
                // null.
                ActiveRecord ent = new ActiveRecord(tableName);
                ent.LoadByKey(id);
                return ent;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return null;
            }
        }
        #endregion

        #region Delete 
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="targetType">类型</param>
        /// <param name="id">主键</param>
        /// <returns>影响行数</returns>
        public static int DeleteById(Type targetType, object id)
        {
            // Same split as FindById: a wrong type throws, and other failures are logged and
            // return -1.
            ActiveRecord.EnsureInitialized(targetType);
            try
            {
                ActiveRecord ent = Activator.
                                            CreateInstance(targetType) as
                                   ActiveRecord;
                return ent.Delete(id);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return -1;
            }
        }
        #endregion

        #region Delete By Id
        /// <summary>
        /// DeleteById
        /// </summary>
        /// <param name="tableName">数据库中的表名</param>
        /// <param name="id">主键</param>
        /// <returns>影响行数</returns>
        public static int DeleteById(string tableName, object id)
        {
            try
            {
                // Uses a plain ActiveRecord on the named table with the default manager; a failed
                // delete is logged and gives -1.
                ActiveRecord ent = new ActiveRecord(tableName);
                return ent.Delete(id);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return -1;
            }
        }
        #endregion

        #region private void EnsureInitialized (Type type)
        private static void EnsureInitialized(Type type)
        {
            // IsAssignableFrom also accepts ActiveRecord itself, unlike the IsSubclassOf checks in
            // RegisteHasMany and the static PopulateList.
            if (!typeof(ActiveRecord).IsAssignableFrom(type))
            {
                throw new ActiveRecordException(type.Name +
                                                " ,不是ActiveRecord类型!");
            }
        }
        #endregion
	}
}
