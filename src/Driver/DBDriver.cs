/*
 * Picks and builds a database driver for an ADO.NET provider, and through it the connections,
 * commands, adapters and parameters used elsewhere, along with schema information read from the
 * database. The static Instance reads two app settings and hands over to GetInstance, which
 * chooses a concrete driver from a provider name or from keywords in the connection string and
 * then sets that string on it. Parameter names pass through FormatParameter, FormatParameterForSql
 * and GetNamedParameter, whose output each driver steers by overriding NamedPrefix and the two
 * UseNamedPrefix flags. Schema reads go into a DbSchema held in a static synchronized Hashtable
 * keyed by connection string: the table and view name lists are filled on first access, and each
 * table or view schema is added on its first request and taken out again if reading it fails.
 */
namespace NDO.Driver
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Configuration;
	using System.Data;
	using NDO.Common;
	using NDO.Common.Log;
	
	#region DbDriver abstract base class  

	/// <summary>
	/// 数据驱动的基类.
	/// </summary>
	public abstract class DBDriver:ISchemaProvider
	{		
		#region	Constant

		/// <summary>
		/// Logger for failures in the shared stored-procedure read; GetNames logs under the runtime
		/// type instead.
		/// </summary>
		private static ILog log = LogManager.GetLogger(typeof(DBDriver));
		/// <summary>
		/// App settings keys read by Instance: the connection string, and an optional provider name
		/// passed to GetInstance.
		/// </summary>
		private const string ConnectionStringKey = "ConnectionString";
		private const string ProviderTypeKey = "ProviderType"; 
        /// <summary>
        /// Static, so one lock serializes the schema-list build for every driver and every
        /// connection string.
        /// </summary>
        private static readonly object objLock = new object(); 
		
		#endregion

		#region Public Method

		/// <summary>
		/// 创建数据库适配器
		/// </summary>
		/// <returns>数据库适配器</returns>
		public abstract IDbDataAdapter CreateDataAdapter ();

		/// <summary>
		/// 创建数据库连接
		/// </summary>
		/// <returns>数据库连接</returns>
		public abstract IDbConnection CreateConnection (); 

		/// <summary>
		/// 创建数据库命令
		/// </summary>
		/// <returns>数据库命令</returns>
		public abstract IDbCommand CreateCommand ();

		/// <summary>
		/// 创建命令参数
		/// </summary>
		/// <returns>命令参数</returns>
		public abstract IDbDataParameter CreateParameter ();
		#endregion				

		#region DBSChema
		/// <summary>
		/// Shared by all driver instances: one DbSchema per DbCacheKey, so two drivers with the
		/// same connection string share tables, views and lists.
		/// </summary>
		protected static Hashtable Caches = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// What the schema readers put after each quoted column name of strColumns.
		/// </summary>
		protected static readonly string ColumnSeparator = "," + Environment.NewLine + "\t";
		/// <summary>
		/// Key into Caches; e.g. the connection string "Data Source=a.mdb" gives "Data
		/// Source=a.mdb_DbSchema". Assigning another ConnectionString later moves the driver to
		/// another cache entry.
		/// </summary>
		protected String DbCacheKey 
		{
			get{return this.connectionString+"_DbSchema";}			
		}

		/// <summary>
		/// The first column of each row the SQL returns. A failure is logged under the driver's
		/// type and the names read before it are returned.
		/// </summary>
		protected StringCollection GetNames(INDOManager nm, string sql)
		{
			StringCollection list = new StringCollection();
			try
			{
				using(IDataReader dr = nm.CreateStatement(sql).GetReader())
				{
					while(dr.Read())
					{
						// Column 0 is turned into text with ToString, so a DBNull cell adds an
						// empty string.
						list.Add(dr.GetValue(0).ToString());
					}
				}
			}
			catch(Exception e)
			{
				// Logged, not thrown: callers get the partial list, and DbSchema caches such a
				// list as it is.
				LogManager.GetLogger(GetType()).Error(e.Message,e);
			}
			return list;
		}

		/// <summary>
		/// Hooks that DbSchema calls with its own manager; the base returns empty lists, so a
		/// driver that doesn't override them caches empty table and view lists.
		/// </summary>
		internal virtual StringCollection GetTableList(INDOManager nm)
		{
			return new StringCollection();
		}
		internal virtual StringCollection GetViewList(INDOManager nm)
		{
			return new StringCollection();
		}
		
		/// <summary>
		/// The first read per cache key builds both lists through one manager and stores the
		/// result; later reads return the stored object. The setter replaces the entry, so table
		/// and view schemas cached in the old object are no longer reached through this key.
		/// </summary>
		public DbSchema DbSchema
		{
			get
			{
				if(Caches.ContainsKey(DbCacheKey))
				{
					return Caches[DbCacheKey] as DbSchema;
				}
				// The build runs under objLock, so list reads for different connection strings
				// don't overlap.
				lock(objLock)
				{
					DbSchema d = new DbSchema();
					INDOManager _nm = NDOManager.GetInstance(this);
					// AutoClose is turned off for the two list reads; the explicit Close below is
					// what ends the manager's use here.
					_nm.AutoClose = false; 
					d.TableList = GetTableList(_nm);
					d.ViewList = GetViewList(_nm);
					_nm.Close();
					Caches[DbCacheKey] = d;
					return d;
				}
			}
			set
			{
				Caches[DbCacheKey] = value;
			}
		}

		#endregion

		#region ISchemaProvider Members

		/// <summary>
		/// The base schema reads return null; drivers that read schemas override them.
		/// </summary>
		public virtual TableSchema GetTableSchema(string tableName)
		{
			return null;
		}

		public virtual ViewSchema GetViewSchema(string vwName)
		{
			return null;
		}

		public virtual StringCollection GetTableList()
		{
			return null;
		}

		public virtual StringCollection GetViewList()
		{
			return null;
		}

		public virtual StringCollection GetSPList()
		{
			return null;
		}
	
		/// <summary>
		/// Opens its own connection from CreateConnection rather than one from the manager. The
		/// base DeriveParameters adds nothing, so a driver that doesn't override it gets a schema
		/// holding only the name. Any failure is logged and the schema filled so far, at least
		/// named, is returned.
		/// </summary>
		public virtual ProcedureSchema GetSPSchema(string spName)
		{
			ProcedureSchema ps = new ProcedureSchema();
			ps.Name = spName;
			try
			{
				using(IDbConnection conn = CreateConnection())
				{
					using(IDbCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = ps.Name;
						cmd.CommandType = CommandType.StoredProcedure;
						
						// The connection is opened before DeriveParameters because the provider
						// command builders query the server for the procedure's parameters.
						conn.Open();
						DeriveParameters(cmd);
						LoadParameters(cmd, ps);
						
					}
					conn.Close();
				}
			}
			catch(Exception e)
			{
				log.Error(e.Message,e);
			}

			return ps;
		}

		/// <summary>
		/// Copies derived parameters from UserParametersStartIndex on; e.g. three derived
		/// parameters with the default index 1 give two ParameterSchema entries, for indexes 1 and
		/// 2. MySqlDriver uses 0 and copies all of them.
		/// </summary>
		private void LoadParameters(IDbCommand cmd, ProcedureSchema ps)
		{
			if(cmd.Parameters !=null && cmd.Parameters.Count >0)
			{
				for(int i=UserParametersStartIndex; i< cmd.Parameters.Count;i++)
				{
					IDbDataParameter p = cmd.Parameters[i] as IDbDataParameter;
					ParameterSchema param = new ParameterSchema();
					ps.Parameters.Add(param);
					param.Name = p.ParameterName;
					param.DbType = p.DbType;
					param.Direction = p.Direction;
					param.Size =p.Size;
					param.Precision = p.Precision;
					param.Scale = p.Scale;
				}
			}
		}

		#endregion

		#region NDOConfiguration

		/// <summary>
		/// 获取数据库的连接设置,
		/// 如果配置有错误,将抛出异常.
		/// </summary>
		public static DBDriver Instance
		{   
			// Each access reads the settings again and builds a new driver. Any failure inside,
			// the empty-setting one included, is replaced by the same configuration exception
			// without the inner one.
			get
			{
				try
				{
					// A missing or whitespace-only setting counts as absent.
					string connStr = ConfigurationSettings.AppSettings[ConnectionStringKey];
					if(connStr == null || connStr.Trim()=="")
					{
						throw new Exception("数据库联接不存在!");
					}

					// Without ProviderType the driver is chosen from the connection string's
					// keywords.
					string providerType = ConfigurationSettings.AppSettings[ProviderTypeKey];
					if(providerType == null)
					{
						return DBDriver.GetInstance(connStr) ;
					}
					else
					{
						return DBDriver.GetInstance(providerType.ToLower(), connStr) ;
					}
				}
				catch
				{
					throw new Exception("没有正确的配置数据源!");
				}			
			}						
		}

		/// <summary>
		/// Keywords are matched case-insensitively anywhere in the string, in this order:
		/// "provider=" (OLE DB), "driver=" or "dsn=" (ODBC), "database=" or "initial catalog="
		/// (SqlClient), and the Oracle client for anything else. The order matters:
		/// "Provider=SQLOLEDB;Initial Catalog=db" hits "provider=" first and goes to
		/// GetOledbDriver, while "Server=.;Database=db" gives SqlClientDriver.
		/// </summary>
		public static DBDriver GetInstance(string connectionString)
		{
			ArgumentValidation.CheckForNullReference(connectionString, "connectionString");
			DBDriver provider = null;
			if(connectionString.ToLower().IndexOf("provider=")>-1)
			{
				provider = GetOledbDriver(connectionString);
			}
			else if(connectionString.ToLower().IndexOf("driver=")>-1||connectionString.ToLower().IndexOf("dsn=")>-1)
			{
				provider = new OdbcDriver();
			}
			else if(connectionString.ToLower().IndexOf("database=")>-1||connectionString.ToLower().IndexOf("initial catalog=")>-1)
			{
				provider = new SqlClientDriver();
			}
			else
			{
				provider = new OracleClientDriver();
			}
			provider.ConnectionString = connectionString;
			return provider ;
		}
		#region OLEDB Providers


		/// <summary>
		/// Helper method to return the right provider based on connection string given.
		/// </summary>
		/// <param name="connectionString">Connection String</param>
		/// <returns>DBProvider based on connection String</returns>
		private static DBDriver GetOledbDriver(string connectionString)
		{
			DBDriver provider = null;
			// Provider names are matched as lowercased substrings; e.g.
			// "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=a.mdb" gives JetDriver, and a provider
			// matching none of the three falls back to the generic OledbDriver.
			if(connectionString.ToLower().IndexOf("microsoft.jet.oledb.4.0")>-1)
			{
				provider = new JetDriver();
			}
			else if(connectionString.ToLower().IndexOf("sqloledb")>-1)
			{
				provider = new SqlOledbDriver();
			}
			else if(connectionString.ToLower().IndexOf("msdaora")>-1)
			{
				provider= new OracleOledbDriver();
			}
			else 
			{
				provider = new OledbDriver();
			}
			return provider;
		}

		#endregion

		/// <summary>
		/// The provider name is trimmed and lowercased; sql2000, oledb, odbc, oracle and mysql are
		/// recognised, and oledb still picks the concrete OLE DB driver from the connection string.
		/// Any other name leaves provider null, so setting the connection string throws
		/// NullReferenceException, which Instance turns into its configuration exception.
		/// </summary>
		public static DBDriver GetInstance(string  providerType, string connectionString)
		{
			ArgumentValidation.CheckForNullReference(connectionString, "connectionString");
			DBDriver provider = null;
			switch(providerType.Trim().ToLower())
			{
				case "sql2000":
					provider = new SqlClientDriver();
					break;
				case "oledb":
					provider = GetOledbDriver(connectionString);
					break;
				case "odbc":
					provider = new OdbcDriver();
					break;
				case "oracle":
					provider = new OracleClientDriver();
					break;
				case "mysql":
					provider = new MySqlDriver();
					break;
			}
			provider.ConnectionString = connectionString ;
			return provider ;
		}
		#endregion

		#region Data member
		/// <summary>
		/// Null unless assigned; Quote calls through it, so a driver needs a dialect before its
		/// schema reads quote names. The Jet and MySQL drivers override this with a fixed dialect.
		/// </summary>
		private Dialect dialect = null;
		public virtual Dialect Dialect
		{
			get {return dialect;}
			set{dialect =value;}
		}
		/// <summary>
		/// Read by CreateConnection and DbCacheKey; empty until GetInstance or the setter assigns
		/// it.
		/// </summary>
		protected string connectionString = string.Empty;
		public string ConnectionString
		{
			set{connectionString =value;}
			get{return connectionString;}
		}
		#endregion

		#region Parameter Helper

		/// <summary>
		/// Create and initialize a parameter
		/// </summary>
		/// <param name="paramName">parameter name</param>
		/// <returns>parameter</returns>
		public IDbDataParameter CreateParameter(string paramName)
		{
			// The name goes through FormatParameter, e.g. "id" becomes "@id" under Jet and stays
			// "id" under OLE DB.
			IDbDataParameter p = CreateParameter();
			p.ParameterName = FormatParameter(paramName);
			return p;
		}


		/// <summary>
		/// create an empty parameter
		/// </summary>
		/// <param name="paramName">parameter name</param>
		/// <param name="dbType">parameter db type</param>
		/// <param name="direction">parameter direction</param>
		/// <returns>parameter</returns>
		protected virtual IDbDataParameter CreateParameter(string paramName, DbType dbType, ParameterDirection direction)
		{
			// Also gets the formatted name; size is left to the overload below.
			IDbDataParameter p = CreateParameter();
			p.ParameterName = FormatParameter(paramName);
			p.DbType = dbType;
			p.Direction = direction;
			return p;
		}


		/// <summary>
		/// 创建参数.
		/// </summary>
		/// <param name="paramName">参数名称</param>
		/// <param name="dbType">数据类型</param>
		/// <param name="size">大小</param>
		/// <param name="direction">输入/输出</param>
		/// <returns></returns>
		public virtual IDbDataParameter CreateParameter(string paramName, DbType dbType, int size, ParameterDirection direction)
		{
			// A size of -2 leaves the provider's size untouched; any other value, 0 included, is
			// assigned.
			IDbDataParameter p = CreateParameter(paramName,dbType,direction);
			if(size!=-2)
			{
				p.Size = size;
			}
			return p;
		}

		public virtual IDbDataParameter CreateParameter(NDOParameter np)
		{
			return CreateParameter(np.ParameterName, np.DbType, np.Size, np.Direction);
		}

		public virtual IDbDataParameter CreateParameter(BaseColumnSchema col)
		{
			// The column's Length becomes the size, and the direction is always Input.
			return CreateParameter(col.Name, col.DbType, col.Length, ParameterDirection.Input);
		}
		/// <summary>
		/// Create and initalized a paramter for the database
		/// </summary>
		/// <param name="paramName">parameter name</param>
		/// <param name="value">value</param>
		/// <returns>Parameter</returns>
		public IDbDataParameter CreateParameter(string paramName, object value)
		{
			// The value is set as given, null included; SetParameterValue is the path that turns
			// null into DBNull.Value.
			IDbDataParameter p = CreateParameter(paramName);
			p.Value = value;
			return p;
		}
        /// <summary>
        /// 获得一个参数
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
		public IDbDataParameter GetParameter(IDbCommand cmd, string paramName)
		{
			// Returns null when the command has no parameters or none by the resolved name.
			if(cmd.Parameters.Count<1)
			{
				return null;
			}

			// The prefix is added unless the name already starts with it, e.g. "id" is looked up
			// as "@id" under Jet. With OLE DB's empty prefix the comparison always differs, but
			// prepending "" changes nothing. An empty name throws IndexOutOfRangeException here.
			if(this.NamedPrefix!=null)
			{
				if(paramName[0].ToString()!=this.NamedPrefix)
				{
					paramName = this.NamedPrefix + paramName;
				}
			}
			if(!cmd.Parameters.Contains(paramName)) return null;
			object p = cmd.Parameters[paramName];
			if(p!=null)
			{
				return p as IDbDataParameter;
			}
			return null;
		}

		/// <summary>
		/// Gets parameter information for a stored procedure and store it in the SqlCommand.Parameters 
		/// in the correct order.
		/// </summary>
		/// <param name="cmd">the SqlCommand to derive parameters for</param>
		public  virtual void  DeriveParameters(IDbCommand cmd)
		{
		}
		/// <summary>
		///  Gets with the right prefix
		/// </summary>
		/// <param name="parameterName">parameter name to process</param>
		/// <returns>Returns parameter name</returns>
		public virtual string GetNamedParameter(string parameterName)
		{
			// The "?" default tells SetParameterValue to keep the current name; MySqlDriver
			// returns a real name instead.
			return "?";
		}


		/// <summary>
		/// Set Parameter value and set null to DBNull.Value
		/// </summary>
		/// <param name="p">parameter</param>
		/// <param name="value">value</param>
		public virtual void SetParameterValue(IDbDataParameter p, object value)
		{
			// The name takes the driver's named form; a driver without one (GetNamedParameter's
			// default "?") leaves the name as it is, so derived parameters keep theirs.
			string name =GetNamedParameter(p.ParameterName);
			if(name != "?")
			{
				p.ParameterName =name;
			}
			// Null becomes DBNull.Value, which providers send as SQL NULL; other values pass
			// through unchanged.
			p.Value = ( value == null? DBNull.Value : value);
		}

		#endregion

		#region Format Parameter

		public string FormatParameterForSql(string parameterName)
		{
			if(!UseNamedPrefixInSql)
			{
				return "?";
			}
			else if(  parameterName[0].ToString() != NamedPrefix )
			{
				return  NamedPrefix + parameterName;
			}
			return parameterName;
		}

		/// <summary>
		/// The same rule for the names of parameter objects: OLE DB and ODBC turn it off and keep
		/// the name as given, while a driver with the flag on gets the prefix added. Both format
		/// methods throw IndexOutOfRangeException on an empty name once they reach the prefix
		/// check.
		/// </summary>
		public string FormatParameter(string parameterName)
		{
			if(!UseNamedPrefixInParameter)
			{
				return parameterName;
			}
			else if(  parameterName[0].ToString() != NamedPrefix )
			{
				return  NamedPrefix + parameterName;
			}
			return parameterName;
		}
		

		#region properties and method used in parameter
		/// <summary>
		/// Index of the first derived procedure parameter that LoadParameters copies; 1 skips the
		/// first derived entry.
		/// </summary>
		public virtual int UserParametersStartIndex
		{
			get{return 1;}
		}

		/// <summary>
		/// Both flags default to true; OledbDriver and OdbcDriver turn them off, and JetDriver
		/// turns them back on.
		/// </summary>
		public virtual bool UseNamedPrefixInSql
		{
			get{return true;}
		}

		public virtual bool UseNamedPrefixInParameter
		{
			get{return true;}
		}

		/// <summary>
		/// Null by default, which GetParameter skips and the format methods treat as no prefix.
		/// </summary>
		public virtual string NamedPrefix
		{
			get{return null;}
		}

		/// <summary>
		/// Needs Dialect set; the schema readers call this for every column name.
		/// </summary>
		public string Quote(string name)
		{
			return this.Dialect.Quote(name);
		}
		#endregion

		/// <summary>
		/// 是否支持Prepare方法预编译语句
		/// </summary>
		public virtual bool SupportPrepareCommand
		{
			// JetDriver and MySqlDriver report false.
			get{return true;}
		}

		#endregion	
	}
	#endregion

	#region oledb driver
	/// <summary>
	/// Implementation of the DbProvider for OleDb.
	/// </summary>
	public class OledbDriver:DBDriver
	{
		#region Construtor

		public OledbDriver()
		{			
		}

		#endregion

		#region Create methods

		public override IDbDataAdapter CreateDataAdapter()
		{
			return new System.Data.OleDb.OleDbDataAdapter();
		}

		public override IDbConnection CreateConnection()
		{
			// Each call gives a new connection bound to the current connection string.
			return new System.Data.OleDb.OleDbConnection(connectionString);
		}

		public override IDbCommand CreateCommand()
		{
			return new System.Data.OleDb.OleDbCommand();
		}

		public override IDbDataParameter CreateParameter()
		{
			return new System.Data.OleDb.OleDbParameter();
		}
		

		#endregion

		#region Other public method

		public override void DeriveParameters(IDbCommand cmd)
		{
			
			// The cast gives null for a command that isn't an OleDbCommand, which is why JetDriver
			// unwraps its own command before calling this.
			System.Data.OleDb.OleDbCommandBuilder.DeriveParameters(cmd as System.Data.OleDb.OleDbCommand);

		}

		/// <summary>
		/// The same call for a caller holding the concrete OleDbCommand; it isn't virtual.
		/// </summary>
		public void DeriveParameters(System.Data.OleDb.OleDbCommand cmd)
		{
			System.Data.OleDb.OleDbCommandBuilder.DeriveParameters(cmd);
		}

		/// <summary>
		/// OLE DB binds by position: SQL gets "?" and parameter names are kept as given.
		/// </summary>
		public override bool UseNamedPrefixInSql
		{
			get
			{
				return false;
			}
		}

		public override bool UseNamedPrefixInParameter
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Empty rather than null, so GetParameter runs its prefix check, which then leaves names
		/// unchanged.
		/// </summary>
		public override string NamedPrefix
		{
			get{return string.Empty;}
		}
		#endregion
		#region Private data member and method
		/// <summary>
		/// Hides DBDriver's logger, so OLE DB schema failures log under OledbDriver.
		/// </summary>
		private static ILog log = LogManager.GetLogger(typeof(OledbDriver));
		/// <summary>
		/// Set on the first use of Connection and kept for this driver's lifetime; JetDriver has a
		/// field of its own.
		/// </summary>
		private System.Data.OleDb.OleDbConnection conn = null;
		/// <summary>
		/// Takes the connection from this driver's NDOManager on first access and reuses that
		/// object afterwards; each access opens the manager if it reports closed.
		/// </summary>
		protected virtual System.Data.OleDb.OleDbConnection Connection
		{
			get
			{
				INDOManager manager = NDO.NDOManager.GetInstance(this);
				if(conn == null)
				{
					conn = manager.Connection as System.Data.OleDb.OleDbConnection;
				}
				if(!manager.IsOpen())
				{
					manager.Open();
				}
				return conn;
			}
		}
		/// <summary>
		/// Unlike Connection it uses the manager it is given and caches nothing, so the list reads
		/// in DbSchema run on the manager that DbSchema closes afterwards.
		/// </summary>
		protected virtual System.Data.OleDb.OleDbConnection GetConnection(INDOManager nm)
		{
			if(!nm.IsOpen())
			{
				nm.Open();
			}
			return nm.Connection as System.Data.OleDb.OleDbConnection;
		}

		/// <summary>
		/// Hook for GetSPList: returning false drops a procedure row. The base keeps every row.
		/// </summary>
		protected virtual bool IsCheckPass(DataRow row)
		{
			return true;
		}

		/// <summary>
		/// Hook that may fill restriction slots before a schema query; the base leaves them all
		/// null, which places no restriction. In the table and view schema reads it runs before the
		/// name is written, so the name wins its slot; in the list reads it runs after the type is
		/// set and could change it.
		/// </summary>
		protected virtual void PrepareFilter(string[] filter)
		{
			return;
		}

		protected virtual void LoadColumn(DataRow row, BaseColumnSchema colSchema)
		{
			// DATA_TYPE holds the numeric OleDbType code, which Enum.Parse turns back into its
			// name, e.g. WChar; that name is stored as ColumnType and mapped to a DbType at the
			// end. Length, precision, scale and description are copied only when present,
			// otherwise the schema object keeps its own defaults.
			colSchema.ColumnType = ((System.Data.OleDb.OleDbType)(Enum.Parse(typeof(System.Data.OleDb.OleDbType),row["DATA_TYPE"].ToString()))).ToString();
			if(!row.IsNull("CHARACTER_MAXIMUM_LENGTH"))
			{
				colSchema.Length = int.Parse(row["CHARACTER_MAXIMUM_LENGTH"].ToString());
			}
			colSchema.Order = short.Parse(row["ORDINAL_POSITION"].ToString());
			colSchema.IsNullable = bool.Parse(row["IS_NULLABLE"].ToString());
			if(!row.IsNull("NUMERIC_PRECISION"))
			{
				colSchema.Precision = int.Parse(row["NUMERIC_PRECISION"].ToString());
			}
			if(!row.IsNull("NUMERIC_SCALE"))
			{
				colSchema.Scale = int.Parse(row["NUMERIC_SCALE"].ToString());
			}
			if(!row.IsNull("DESCRIPTION"))
			{
				colSchema.Comment = (string)row["DESCRIPTION"];
			}
			
			colSchema.DbType = GetDbTypeFromOledbType(colSchema.ColumnType);
		}	

		private DbType GetDbTypeFromOledbType(string sqlType)
		{
			// Matches the lowercased OleDbType name, e.g. "WChar" → "wchar" → DbType.String. Names
			// not listed fall back to DbType.String; tinyint maps to SByte and unsignedtinyint to
			// Byte, following the sign of the OLE DB type.
			string t = sqlType.ToLower();
			
			switch(t)
			{
				case "bigint":
					return DbType.Int64;
				case "binary":
				case "longvarbinary":
					return DbType.Binary;
				case "boolean":
					return DbType.Boolean;
				case "bstr":
				case "char":
				case "wchar":
				case "varchar":
				case "varwchar":
				case "longvarchar":
				case "longvarwchar":
					return DbType.String;
				case "currency":
					return DbType.Currency;
				case "dbdate":
				case "date":
				case "filetime":
				case "dbtime":
				case "dbtimestamp":
					return DbType.DateTime;
				case "numeric":
				case "decimal":
					return DbType.Decimal;
				case "double":
					return DbType.Double;
				case "guid":
					return DbType.Guid;
				case "integer":
					return DbType.Int32;
				case "single":
					return DbType.Single;
				case "smallint":
					return DbType.Int16;
				case "tinyint":
					return DbType.SByte;
				case "unsignedbigint":
					return DbType.UInt64;
				case "unsignedint":
					return DbType.UInt32;
				case "unsignedsmallint":
					return DbType.UInt16;
				case "unsignedtinyint":
					return DbType.Byte;
				case "propvariant":
				case "variant":
					return DbType.Object;
				default:
					return DbType.String;
			}
		}
		#endregion

		#region ISchemaProvider Members

		/// <summary>
		/// OLE DB's Tables restrictions are catalog, schema, table name and table type; only the
		/// type is set, to "TABLE", so system tables and views are left out. A failure logs only
		/// the message and returns the names read so far.
		/// </summary>
		internal override StringCollection GetTableList(INDOManager nm)
		{
			StringCollection list = new StringCollection();
			try
			{
				string[] t = new string[4];
				t[3] = "TABLE";
				PrepareFilter(t);
				using(DataTable table = GetConnection(nm).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, t))
				{
					foreach (DataRow row in table.Rows)
					{
						list.Add(row["TABLE_NAME"] as string);
					}
				}
			}
			catch(Exception e)
			{
				log.Error(e.Message);
			}
			return list;
		}

		/// <summary>
		/// Served from the cached DbSchema, so tables created after the first read don't appear
		/// until DbSchema is replaced.
		/// </summary>
		public override StringCollection GetTableList()
		{
			return DbSchema.TableList;
		}

		internal override StringCollection GetViewList(INDOManager nm)
		{
			StringCollection list = new StringCollection();
			try
			{
				string[] t = new string[4];
				// Same query as for tables, with the type restriction set to "VIEW".
				t[3] = "VIEW";
				PrepareFilter(t);
				using(DataTable table = GetConnection(nm).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, t))
				{
					
					foreach (DataRow row in table.Rows)
					{
						list.Add(row["TABLE_NAME"] as string);
					}
				}
			}
			catch(Exception e)
			{
				log.Error(e.Message);
			}
			return list;
		}

		public override StringCollection GetViewList()
		{
			return DbSchema.ViewList;
		}

		/// <summary>
		/// Not cached: each call queries the Procedures rowset on the shared Connection. All
		/// restrictions stay null unless PrepareFilter sets some, and rows IsCheckPass rejects are
		/// left out.
		/// </summary>
		public override StringCollection GetSPList()
		{
			StringCollection list = new StringCollection();
			try
			{
				string[] r = new string[4];
				PrepareFilter(r);
				using(DataTable table = this.Connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Procedures, r))
				{
					foreach (DataRow row in table.Rows)
					{
						if(IsCheckPass(row))
						{	
							list.Add(row["PROCEDURE_NAME"] as string);
						}
					}
				}
			}
			catch(Exception e)
			{
				log.Error(e.Message);
			}
			return list;
		}

		/// <summary>
		/// Returns the cached schema when DbSchema.Tables has one; otherwise reads columns, primary
		/// key and incoming foreign keys through three OLE DB schema rowsets on the shared
		/// Connection. If a read fails the entry leaves the cache, but the partly filled schema is
		/// still returned to this caller.
		/// </summary>
		public override TableSchema GetTableSchema(string tableName)
		{
			if(DbSchema.Tables[tableName]!=null)
			{
				return DbSchema.Tables[tableName];
			}
			System.Text.StringBuilder strb = new System.Text.StringBuilder();
			TableSchema ts = new TableSchema();
			ts.Name = tableName;
			// The schema is cached before it is filled; a failure below takes it out again, so a
			// later call reads it anew.
			DbSchema.Tables.Add(ts);
			// Restriction arrays sized for each rowset: Columns takes the table name in slot 2,
			// Indexes in slot 4, and Foreign_Keys in slot 2, which is the primary key table. So
			// the relations found are foreign keys in other tables that reference this one.
			string[] t1 = new string[4];
			string[] t2 = new string[5];
			string[] t3 = new string[6];
			PrepareFilter(t1);
			PrepareFilter(t2);
			PrepareFilter(t3);
			t1[2] = tableName;
			t2[4] = tableName;
			t3[2] = tableName;
			try
			{
				System.Data.OleDb.OleDbConnection conn = this.Connection;
				using(DataTable table = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Columns, t1))
				{
					foreach(DataRow row in table.Rows)
					{
						ColumnSchema col = new ColumnSchema();
						col.Name = (string)row["COLUMN_NAME"];
						ts.Columns.Add(col);
						LoadColumn(row,col);
						// The text appended equals ColumnSeparator, which the removal below
						// depends on; e.g. columns Id and Name leave quoted Id, separator, quoted
						// Name, separator.
						strb.Append(Quote(col.Name)).Append(",").Append( System.Environment.NewLine).Append("\t");
					}
				}
				// Each column appends ",", a newline and a tab; the last of these separators is
				// stripped, whatever the length of the platform's newline. With no columns the
				// builder is empty and this throws, which the catch below logs.
				strb.Remove(strb.Length-ColumnSeparator.Length,ColumnSeparator.Length);
				ts.strColumns = strb.ToString();

				using(DataTable indexTable = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Indexes, t2))
				{
					if(indexTable!=null && indexTable.Rows.Count>0)
					{
						// true concatenates as "True", so the filter reads PRIMARY_KEY=True; the
						// Indexes rowset has one row per key column, so a two-column key flags
						// both columns and adds both to ts.key.
						DataRow[] rows = indexTable.Select("PRIMARY_KEY=" + true + "");
						foreach(DataRow row in rows)
						{
							ColumnSchema cs = ts.Columns[row["COLUMN_NAME"] as string];
							cs.IsPK = true;
							ts.key.Columns.Add(cs);
							// A DBNull cell gives an empty ToString, so both tests fail and
							// IsUnique keeps its default; otherwise the cell is cast to bool.
							if(row["UNIQUE"]!=DBNull.Value || row["UNIQUE"].ToString()!="")
							{
								cs.IsUnique = (bool)row["UNIQUE"] ;
							}
						}
					}
				}
				
				using(DataTable fkTable = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Foreign_Keys, t3))
				{
					if(fkTable != null && fkTable.Rows.Count>0)
					{					
						foreach(DataRow row in fkTable.Rows)
						{
							// Each row is one column pair of a foreign key whose primary side is
							// this table.
							RelationSchema rs = new RelationSchema();
							rs.PrimaryKeyTable = ts.Name;
							rs.PrimaryKeyColumn = row["PK_COLUMN_NAME"] as string;
							rs.ForeignKeyTable = (string)row["FK_TABLE_NAME"];
							rs.ForeignKeyColumn = row["FK_COLUMN_NAME"] as string;
							ts.Relations.Add(rs);
						}
					}
				}
			}	
			catch(Exception e)
			{
				DbSchema.Tables.Remove(tableName);
				log.Error(e.Message,e);
			}
			return ts;
		}

		/// <summary>
		/// Same cache-then-read pattern as GetTableSchema, limited to columns; views get no keys or
		/// relations here.
		/// </summary>
		public override ViewSchema GetViewSchema(string vwName)
		{
			if(DbSchema.Views[vwName]!=null)
			{
				return DbSchema.Views[vwName];
			}
			ViewSchema vs = new ViewSchema();
			vs.Name = vwName;
			// Cached before loading; an error below takes it out of the cache again.
			DbSchema.Views.Add(vwName,vs);
			System.Text.StringBuilder strb = new System.Text.StringBuilder();
			string[] t = new string[4];
			PrepareFilter(t);
			// Slot 2 of the Columns restrictions is the table name, which also matches views.
			t[2] = vwName;
			try
			{
				using(DataTable table = this.Connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Columns, t))
				{					
					foreach(DataRow row in table.Rows)
					{
						ViewColumnSchema col = new ViewColumnSchema();
						col.Name = (string)row["COLUMN_NAME"];
						vs.Columns.Add(col);
						LoadColumn(row,col);
						strb.Append(Quote(col.Name)).Append(",").Append( System.Environment.NewLine).Append("\t");
					}
				}
				strb.Remove(strb.Length-ColumnSeparator.Length,ColumnSeparator.Length);
				vs.strColumns = strb.ToString();				
			}
			catch(Exception e)
			{
				DbSchema.Views.Remove(vwName);
				log.Error(e.Message,e);
			}
			return vs;
		}


		#endregion
	}
	#endregion


	#region JetDriver implementation.
	/// <summary>
	/// Implementation of jet drivers.
	/// </summary>
	public class JetDriver:OledbDriver
	{
		#region Create methods

		/// <summary>
		/// Returns the Jet wrapper types; schema reads reach the OleDbConnection inside them
		/// through Connection and GetConnection below.
		/// </summary>
		public override IDbConnection CreateConnection()
		{
			return new Jet.JetDbConnection(this.connectionString);
		}

		public override IDbCommand CreateCommand()
		{
			return new Jet.JetDbCommand();
		}

		public override IDbDataAdapter CreateDataAdapter()
		{
			return new Jet.JetDbDataAdapter();
		}

		/// <summary>
		/// A JetDbCommand derives through the OleDbCommand it wraps.
		/// </summary>
		public override void DeriveParameters(IDbCommand cmd)
		{
			Jet.JetDbCommand jetCommand = cmd as Jet.JetDbCommand;
			base.DeriveParameters(jetCommand != null ? jetCommand.Command : cmd);
		}

		#endregion

		#region NDOProvider
		/// <summary>
		/// Fixed MsAccessDialect; the setter below discards assigned values, so Quote always uses
		/// this one.
		/// </summary>
		private Dialect dialect = new MsAccessDialect();
		public override Dialect Dialect
		{
			get {return dialect;}
			set{}
		}

		public override bool UseNamedPrefixInSql
		{
			get{return true;}
		}

		public override bool UseNamedPrefixInParameter
		{
			get{return true;}
		}

		public override string NamedPrefix
		{
			get{return "@";}
		}
		public override bool SupportPrepareCommand
		{		
			get{return false;}
		}

		#endregion

		#region ISchemaProvider Members

		/// <summary>
		/// Separate from OledbDriver's private field; holds the OleDbConnection unwrapped from the
		/// manager's JetDbConnection.
		/// </summary>
		private System.Data.OleDb.OleDbConnection conn = null;
		/// <summary>
		/// Same caching and opening as the base property, but unwraps JetDbConnection.Connection,
		/// so the manager's connection must be a JetDbConnection.
		/// </summary>
		protected override System.Data.OleDb.OleDbConnection Connection
		{
			get
			{
				NDO.INDOManager manager = NDO.NDOManager.GetInstance(this);
				if(conn == null)
				{
					conn =(manager.Connection as NDO.Jet.JetDbConnection).Connection;
				}
				if(!manager.IsOpen())
				{
					manager.Open();
				}
				return conn;
			}
		}

		/// <summary>
		/// Unwraps the given manager's JetDbConnection, for the list reads in DbSchema.
		/// </summary>
		protected override System.Data.OleDb.OleDbConnection GetConnection(INDOManager nm)
		{
			if(!nm.IsOpen())
			{
				nm.Open();
			}
			return (nm.Connection as NDO.Jet.JetDbConnection).Connection;
		}

		#endregion
	}
	#endregion
	#region ReflectionBaseDriver
	/// <summary>
	/// Base for drivers whose provider assembly is found by name at run time: the constructor
	/// resolves the four provider types, and the create methods clone static prototypes of them.
	/// </summary>
	public abstract class ReflectionBaseDriver:DBDriver
	{

		#region Data member
		/// <summary>
		/// Resolved once per driver by Init; only connectionType is checked afterwards, so the
		/// other three are null if their names aren't in the assembly.
		/// </summary>
		private Type connectionType;
		private Type commandType;
		private Type dataAdapterType;
		private Type dataParameterType;
		#endregion

		#region Constructor

		public ReflectionBaseDriver(string providerAssemblyName,
			string connectionTypeName,
			string dataParameterTypeName,
			string commandType,
			string dataAdapterType)
			{
				Init(providerAssemblyName,connectionTypeName,dataParameterTypeName,commandType,dataAdapterType);
			}
		/// <summary>
		/// Looks first in the assemblies already loaded in the AppDomain, then loads .dll files
		/// from the application's base directory with Assembly.LoadFile. Each pass stops at the
		/// first assembly with the wanted simple name; the directory pass runs only when the first
		/// found no connection type, and the constructor throws NullReferenceException naming the
		/// assembly when both fail.
		/// </summary>
		private void Init(string providerAssemblyName,
			string connectionTypeName,
			string dataParameterTypeName,
			string commandTypeName,
			string dataAdapterTypeName)
		{
			System.Reflection.Assembly[] assemblies= AppDomain.CurrentDomain.GetAssemblies() ;
			foreach(System.Reflection.Assembly asm in assemblies )
			{
				if(SearchProviderType(asm, providerAssemblyName,connectionTypeName,dataParameterTypeName,commandTypeName,dataAdapterTypeName))
				{
					break;
				}
			}
			if (connectionType == null)
			{
				string pathToAssemblies = AppDomain.CurrentDomain.BaseDirectory;
				foreach (string dll in System.IO.Directory.GetFiles(pathToAssemblies)) 
				{
					// The extension check is case-insensitive; every file in the directory is
					// listed but only .dll files are loaded.
					if(dll.ToLower().EndsWith(".dll"))
					{
						System.Reflection.Assembly asm;
						// A native DLL beside the assemblies is no provider; it is passed over.
						try
						{
							asm = System.Reflection.Assembly.LoadFile(dll);
						}
						catch(BadImageFormatException)
						{
							continue;
						}
						if(SearchProviderType(asm, providerAssemblyName,connectionTypeName,dataParameterTypeName,commandTypeName,dataAdapterTypeName))
						{
							break;
						}
					}
				}
			}

			if (connectionType == null)
				throw new NullReferenceException("Not Found " + providerAssemblyName + " Assembly");
							
		}
		private bool SearchProviderType(System.Reflection.Assembly asm, 
			string providerAssemblyName,
			string connectionTypeName,
			string dataParameterTypeName,
			string commandTypeName,
			string dataAdapterTypeName)
		{
			// Compares the simple name exactly, e.g. "MySql.Data" for MySqlDriver; on a match all
			// four types come from that assembly, each null if its full name is missing.
			if(asm.GetName().Name == providerAssemblyName)
			{
				connectionType = asm.GetType(connectionTypeName);
				dataParameterType = asm.GetType(dataParameterTypeName);
				commandType = asm.GetType(commandTypeName);
				dataAdapterType = asm.GetType(dataAdapterTypeName);
				return true;
			}
			return false;
		}
		#endregion

		#region Singleton
		/// <summary>
		/// These prototypes are static, so they are shared by all reflection drivers. A driver whose
		/// provider types differ makes its own prototype anew. Each clone of the connection takes
		/// the connection string of the driver that makes it.
		/// </summary>
		private static IDbConnection conn;
		private static IDbCommand cmd;
		private static IDbDataAdapter adp;
		private static IDbDataParameter param;
		#endregion

		#region Public Method

		/// <summary>
		/// The types Init resolved; the create methods instantiate them.
		/// </summary>
		public System.Type ConnectionType
		{
			get
			{
				return connectionType;
			}
		}


		public System.Type DbCommandType
		{
			get
			{
				return commandType;
			}
		}

		public System.Type DataParameterType
		{
			get
			{
				return dataParameterType;
			}
		}


		public System.Type DataAdapterType
		{
			get
			{
				return dataAdapterType;
			}
		}		

		/// <summary>
		/// A prototype is made with Activator when none exists or the shared one is of another
		/// type. The provider types must implement ICloneable, since every instance handed out is a
		/// clone made through that interface and the prototype itself stays with the class.
		/// </summary>
		public override IDbConnection CreateConnection()
		{
			if(null == ReflectionBaseDriver.conn || ReflectionBaseDriver.conn.GetType() != ConnectionType)
			{
				ReflectionBaseDriver.conn = Activator.CreateInstance(ConnectionType) as IDbConnection;					
				ReflectionBaseDriver.conn.ConnectionString = ConnectionString;
			}
			IDbConnection connection = (ReflectionBaseDriver.conn as ICloneable).Clone() as IDbConnection;
			connection.ConnectionString = ConnectionString;
			return connection;
		}

		/// <summary>
		/// Same prototype-and-clone pattern, without a connection string.
		/// </summary>
		public override IDbCommand CreateCommand()
		{
			if(null == ReflectionBaseDriver.cmd || ReflectionBaseDriver.cmd.GetType() != DbCommandType)
			{
				ReflectionBaseDriver.cmd = Activator.CreateInstance(DbCommandType) as IDbCommand;			
			}
			return (ReflectionBaseDriver.cmd as ICloneable).Clone() as IDbCommand;
		}

		public override IDbDataAdapter CreateDataAdapter()
		{
			if(null == ReflectionBaseDriver.adp || ReflectionBaseDriver.adp.GetType() != DataAdapterType)
			{
				ReflectionBaseDriver.adp  = Activator.CreateInstance(DataAdapterType) as IDbDataAdapter;
			}
			return (ReflectionBaseDriver.adp as ICloneable).Clone() as IDbDataAdapter;
		}
			
		public override IDbDataParameter CreateParameter()
		{
			if(null == ReflectionBaseDriver.param || ReflectionBaseDriver.param.GetType() != DataParameterType)
			{
				ReflectionBaseDriver.param = Activator.CreateInstance(DataParameterType) as IDbDataParameter;
			}
			return (ReflectionBaseDriver.param as ICloneable).Clone() as IDbDataParameter;
		}

		/// <summary>
		/// Unlike the base overload, Size is set for whatever value size has, through the Size
		/// property setter of the provider's parameter type, found by reflection.
		/// </summary>
		public override IDbDataParameter CreateParameter(string paramName, DbType dbType, int size, ParameterDirection direction)
		{	
			IDbDataParameter dataParameter= base.CreateParameter(paramName,dbType,direction);
			System.Reflection.MethodInfo mi = dataParameter.GetType().GetProperty("Size").GetSetMethod();
			mi.Invoke(dataParameter,new object[1]{size});
			return dataParameter;
		}
		#endregion		
	}
	#endregion

	#region MySqlDriver.

	/// <summary>
	/// MySQL driver over MySql.Data loaded by ReflectionBaseDriver, with "@" parameter names and
	/// schema reads from information_schema.
	/// </summary>
	public class MySqlDriver:ReflectionBaseDriver
	{
		public MySqlDriver():base("MySql.Data","MySql.Data.MySqlClient.MySqlConnection"
			,"MySql.Data.MySqlClient.MySqlParameter"
			,"MySql.Data.MySqlClient.MySqlCommand"
			,"MySql.Data.MySqlClient.MySqlDataAdapter")
		{
            
		}

		public override string NamedPrefix
		{
			get{return "@";}
		}

		public override string GetNamedParameter(string parameterName)
		{
			if(!parameterName.StartsWith("@"))
			{
				return "@" +parameterName;
			}
			return parameterName;
		}

		public override bool SupportPrepareCommand
		{
      get{ return false; }
		}

		private Dialect dialect = new MySqlDialect();
		/// <summary>
		/// Always MySqlDialect: the setter ignores assigned values.
		/// </summary>
		public override Dialect Dialect
		{
			get {return dialect;}
			set{}
		}

		/// <summary>
		/// The provider's command builder derives no return value for a procedure, so the user
		/// parameters start at 0.
		/// </summary>
		public override int UserParametersStartIndex
		{
			get{return 0;}
		}

		/// <summary>
		/// Hands the command to MySqlCommandBuilder.DeriveParameters of the provider assembly.
		/// </summary>
		public override void DeriveParameters(IDbCommand cmd)
		{
			Type builder = ConnectionType.Assembly.GetType("MySql.Data.MySqlClient.MySqlCommandBuilder");
			try
			{
				// The static method is found by name on the builder type; unwrapping
				// TargetInvocationException below lets the provider's own exception reach the
				// caller, which GetSPSchema logs.
				builder.GetMethod("DeriveParameters").Invoke(null, new object[]{cmd});
			}
			catch(System.Reflection.TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		#region ISchemaProvider Members
		/// <summary>
		/// Logger for MySQL schema failures.
		/// </summary>
		private static ILog log = LogManager.GetLogger(typeof(MySqlDriver));
		/// <summary>
		/// Every query is limited to DATABASE(), the connection's current database, and the lists
		/// are sorted by name.
		/// </summary>
		private const string SqlForAllTables = "SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME";
		private const string SqlForAllViews = "SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'VIEW' ORDER BY TABLE_NAME";
		private const string SqlForAllProcedures = "SELECT ROUTINE_NAME FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ROUTINE_NAME";
		private const string SqlForColumnInfoList = "SELECT COLUMN_NAME AS Name, DATA_TYPE AS ColumnType, CHARACTER_MAXIMUM_LENGTH AS Length, "
			+ "NUMERIC_PRECISION AS `Precision`, NUMERIC_SCALE AS Scale, IS_NULLABLE AS IsNullable, COLUMN_DEFAULT AS DefaultValue, "
			+ "COLUMN_COMMENT AS Comment, EXTRA AS Extra, ORDINAL_POSITION AS `Order` FROM information_schema.COLUMNS "
			+ "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tbName ORDER BY ORDINAL_POSITION";
		/// <summary>
		/// MySQL names the primary key constraint PRIMARY, so this lists the key columns in key
		/// order.
		/// </summary>
		private const string SqlForIndex = "SELECT COLUMN_NAME AS ColumnName FROM information_schema.KEY_COLUMN_USAGE "
			+ "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tbName AND CONSTRAINT_NAME = 'PRIMARY' ORDER BY ORDINAL_POSITION";
		/// <summary>
		/// Rows where another table's column references this table, the same relations the OLE DB
		/// driver reads.
		/// </summary>
		private const string SqlForFKs = "SELECT TABLE_NAME AS FK_TABLE_NAME, COLUMN_NAME AS FK_COLUMN_NAME, REFERENCED_COLUMN_NAME AS PK_COLUMN_NAME "
			+ "FROM information_schema.KEY_COLUMN_USAGE WHERE TABLE_SCHEMA = DATABASE() AND REFERENCED_TABLE_NAME = @tbName";

		/// <summary>
		/// SystemType gets the same raw type name as ColumnType. Missing length, precision, scale,
		/// default and comment become 0 or an empty string, and IsNullable is true only for "YES".
		/// Identity is flagged from EXTRA containing auto_increment, and only for table columns;
		/// the dialect's CheckColumn runs last, on the filled column.
		/// </summary>
		private void LoadColumn(DataRow row, BaseColumnSchema col)
		{
			col.ColumnType = row["ColumnType"].ToString();
			col.SystemType = col.ColumnType;
			col.Order = short.Parse(row["Order"].ToString());
			// The long text and blob types report more characters than an int holds.
			col.Length = row.IsNull("Length") ? 0 : (int)Math.Min(long.Parse(row["Length"].ToString()), int.MaxValue);
			col.Precision = row.IsNull("Precision") ? 0 : int.Parse(row["Precision"].ToString());
			col.Scale = row.IsNull("Scale") ? 0 : int.Parse(row["Scale"].ToString());
			col.IsNullable = row["IsNullable"].ToString() == "YES";
			col.DefaultValue = row.IsNull("DefaultValue") ? "" : row["DefaultValue"].ToString();
			col.Comment = row.IsNull("Comment") ? "" : row["Comment"].ToString();
			if(col is ColumnSchema)
			{
				((ColumnSchema)col).IsIndentity = row["Extra"].ToString().ToLower().IndexOf("auto_increment") > -1;
			}
			this.Dialect.CheckColumn(col);
		}

		/// <summary>
		/// Reads the columns of a table or view into the schema and returns strColumns.
		/// </summary>
		private string LoadColumns(DataTable table, BasicTableSchema schema)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach(DataRow row in table.Rows)
			{
				// Tables get ColumnSchema, so LoadColumn can flag identity; views get
				// ViewColumnSchema.
				BaseColumnSchema col = schema is TableSchema ? (BaseColumnSchema)new ColumnSchema() : new ViewColumnSchema();
				col.Name = row["Name"].ToString();
				schema.Columns.Add(col);
				LoadColumn(row, col);
				// The separator is ColumnSeparator itself, so the trailing one is exactly what the
				// removal below takes off.
				sb.Append(Quote(col.Name)).Append(ColumnSeparator);
			}
			// With no columns the builder is empty and this throws, which the callers log.
			sb.Remove(sb.Length-ColumnSeparator.Length,ColumnSeparator.Length);
			return sb.ToString();
		}

		/// <summary>
		/// Cached like the other drivers: the schema is registered before it is read, and a failed
		/// read takes it out again.
		/// </summary>
		public override TableSchema GetTableSchema(string tableName)
		{
			if(DbSchema.Tables[tableName]!=null)
			{
				return DbSchema.Tables[tableName];
			}
			TableSchema ts = new TableSchema();
			ts.Name = tableName;
			DbSchema.Tables.Add(ts);
			try
			{
				// Three result sets in this order: columns, primary key columns, and the foreign
				// keys of other tables that point at this one.
				using(DataSet ds = NDOManager.GetInstance(this).CreateStatement(SqlForColumnInfoList + ";" + SqlForIndex + ";" + SqlForFKs).MakeInParam("tbName", tableName).GetDataSet())
				{
					// Columns load first so the key rows can look their columns up by name in
					// ts.Columns; the single tbName parameter serves all three statements.
					ts.strColumns = LoadColumns(ds.Tables[0], ts);
					foreach(DataRow row in ds.Tables[1].Rows)
					{
						ColumnSchema cs = ts.Columns[row["ColumnName"].ToString()];
						cs.IsPK = true;
						ts.key.Columns.Add(cs);
					}
					foreach(DataRow row in ds.Tables[2].Rows)
					{
						RelationSchema rs = new RelationSchema();
						rs.PrimaryKeyTable = ts.Name;
						rs.PrimaryKeyColumn = row["PK_COLUMN_NAME"].ToString();
						rs.ForeignKeyTable = row["FK_TABLE_NAME"].ToString();
						rs.ForeignKeyColumn = row["FK_COLUMN_NAME"].ToString();
						ts.Relations.Add(rs);
					}
				}
			}
			catch(Exception e)
			{
				DbSchema.Tables.Remove(tableName);
				log.Error(e.Message,e);
			}
			return ts;
		}

		public override ViewSchema GetViewSchema(string vwName)
		{
			if(DbSchema.Views[vwName]!=null)
			{
				return DbSchema.Views[vwName];
			}
			ViewSchema vs = new ViewSchema();
			vs.Name = vwName;
			DbSchema.Views.Add(vwName,vs);
			try
			{
				// Only the column query runs, since information_schema.COLUMNS lists views as well
				// as tables; views get no key or relation reads.
				using(DataTable table = NDOManager.GetInstance(this).CreateStatement(SqlForColumnInfoList).MakeInParam("tbName", vwName).GetDataTable())
				{
					vs.strColumns = LoadColumns(table, vs);
				}
			}
			catch(Exception e)
			{
				DbSchema.Views.Remove(vwName);
				log.Error(e.Message,e);
			}
			return vs;
		}

		/// <summary>
		/// Run on DbSchema's manager, so the result is cached with the DbSchema.
		/// </summary>
		internal override StringCollection GetTableList(INDOManager nm)
		{
			return GetNames(nm, SqlForAllTables);
		}

		public override StringCollection GetTableList()
		{
			// Cached list from DbSchema.
			return DbSchema.TableList;
		}

		internal override StringCollection GetViewList(INDOManager nm)
		{
			return GetNames(nm, SqlForAllViews);
		}

		public override StringCollection GetViewList()
		{
			return DbSchema.ViewList;
		}

		/// <summary>
		/// Read on every call; procedures are not cached.
		/// </summary>
		public override StringCollection GetSPList()
		{
			return GetNames(NDOManager.GetInstance(this), SqlForAllProcedures);
		}
		#endregion
	}
	#endregion

	#region OdbcDriver
	/// <summary>
	/// OdbcDriver.
	/// </summary>
	public class OdbcDriver:DBDriver
	{
		#region Create methods

		/// <summary>
		/// ODBC driver built straight on System.Data.Odbc, binding by position like OLE DB.
		/// </summary>
		public override IDbDataAdapter CreateDataAdapter()
		{
			return new System.Data.Odbc.OdbcDataAdapter();
		}

		public override IDbConnection CreateConnection()
		{
			return new System.Data.Odbc.OdbcConnection(connectionString);
		}

		public override IDbCommand CreateCommand()
		{
			return new System.Data.Odbc.OdbcCommand();
		}

		public override IDbDataParameter CreateParameter()
		{
			return new System.Data.Odbc.OdbcParameter();
		}
		

		#endregion

		#region Parameter method
		public override void DeriveParameters(IDbCommand cmd)
		{
			// Same pattern as OledbDriver.DeriveParameters, with the ODBC command builder.
			System.Data.Odbc.OdbcCommandBuilder.DeriveParameters(cmd as System.Data.Odbc.OdbcCommand);

		}

		public void DeriveParameters(System.Data.Odbc.OdbcCommand cmd)
		{
			System.Data.Odbc.OdbcCommandBuilder.DeriveParameters(cmd);
		}

		/// <summary>
		/// Positional "?" placeholders in SQL and names kept as given.
		/// </summary>
		public override bool UseNamedPrefixInSql
		{
			get
			{
				return false;
			}
		}

		public override bool UseNamedPrefixInParameter
		{
			get
			{
				return false;
			}
		}

		public override string NamedPrefix
		{
			// Empty, as for OLE DB: GetParameter's prefix check then leaves names unchanged.
			get{return string.Empty;}
		}
		#endregion
	}
	#endregion
}
