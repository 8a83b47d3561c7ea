/*
 * Implements the shared execution logic for database statements by holding one command bound to a
 * manager's connection, collecting named parameters and running the command. It can run as a
 * non-query, a reader, a scalar, a DataSet or DataTable fill, or a mapping to entity objects.
 * Every execution path goes through PrepareCommand, which attaches the connection, timeout and
 * transaction, opens the connection or begins a transaction, builds driver parameters from the
 * collected ones (optionally from a static cache shared by all statements) and may prepare the
 * command. On success, the paths that do not return a reader close the connection when the
 * manager's AutoClose is on and call the PostExecuted hook. The collected parameters are cleared
 * after each run, so they must be supplied again every time. Most overloads that take command text
 * or parameters only set CommandText and fill the collection, then delegate to the parameterless
 * form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Text;

using NDO.Common;
using NDO.Jet;
using NDO.Driver;
namespace NDO.Impl
{
	/// <summary>
	/// Subclasses supply only the CommandType, such as text or stored procedure; everything else
	/// about building and running the command lives here.
	/// </summary>
	public abstract class AbstractStatement : IStatement, IDisposable
	{
		/// <summary>
		/// Read by every constructor through a virtual call before the derived constructor body
		/// runs, so an override must not depend on fields the derived class sets in its own
		/// constructor.
		/// </summary>
		public abstract CommandType CommandType
		{
			get;
		}
		/// <summary>
		/// IDbManager
		/// </summary>
		protected IDbManager Db = null;
		/// <summary>
		/// IDbCommand 对象
		/// </summary>
		protected IDbCommand cmd = null;
		/// <summary>
		/// The manager's connection, assigned to the command in PrepareCommand only when the
		/// command has no connection of its own yet.
		/// </summary>
		protected IDbConnection conn = null;
		/// <summary>
		/// 参数
		/// </summary>
		protected NameObjectCollection parameters = new NameObjectCollection();

		/// <summary>
		/// 是否进行编译
		/// </summary>
		protected bool isPrepare = false;
		/// <summary>
		/// When true, PrepareCommand asks the manager to begin a transaction instead of just
		/// opening the connection.
		/// </summary>
		protected bool autoTrans = false;
        /// <summary>
        /// Static, so one cache is shared by every statement in the process; it maps a key built by
        /// GetCachedKey to a template parameter array that callers only ever receive as clones.
        /// </summary>
        protected static IDictionary paramCache = Hashtable.Synchronized(new Hashtable());
		public AbstractStatement(IDbManager db)
		{
			// Rejects a null manager before its Connection and Driver are dereferenced below.
			ArgumentValidation.CheckForNullReference(db, "db");
			this.Db = db;
			this.conn = db.Connection;
			// The driver creates the command, so its concrete type matches the provider behind the
			// manager.
			this.cmd = db.Driver.CreateCommand();
			this.cmd.CommandType = CommandType;
		}
		public AbstractStatement(IDbManager db, string commandText)
			: this(db)
		{
			// Runs after the chained constructor has created the command, so the text lands on
			// that command.
			ArgumentValidation.CheckForEmptyString(commandText, "commandText");
			this.cmd.CommandText = commandText;
		}
		public AbstractStatement(string connectionString)
		{
			ArgumentValidation.CheckForEmptyString(connectionString, "connectionString");
			// The "as" cast yields null when GetInstance returns something other than an
			// NDOManager, and the check on the next line turns that into an argument exception.
			this.Db = NDOManager.GetInstance(connectionString) as NDOManager;
			ArgumentValidation.CheckForNullReference(this.Db, "db");
			this.conn = this.Db.Connection;
			this.cmd = this.Db.Driver.CreateCommand();
			this.cmd.CommandType = CommandType;
		}
		public AbstractStatement(string connectionString, string commandText)
			: this(connectionString)
		{
			ArgumentValidation.CheckForEmptyString(commandText, "commandText");
			this.cmd.CommandText = commandText;
		}

		/// <summary>
		/// Uses the manager's default Instance, so no connection string is needed.
		/// </summary>
		public AbstractStatement()
		{
			this.Db = NDOManager.Instance;
			ArgumentValidation.CheckForNullReference(this.Db, "db");
			this.conn = Db.Connection;
			this.cmd = Db.Driver.CreateCommand();
			this.cmd.CommandType = CommandType;
		}
		/// <summary>
		/// Hook for subclasses, called only after a successful execution; for the non-reader paths
		/// this happens after any AutoClose close, and for GetReader it happens while the returned
		/// reader is still open.
		/// </summary>
		protected virtual void PostExecuted()
		{

		}

		/// <summary>
		/// A null or empty array adds nothing; names are stored through the indexer rather than
		/// through Add, unlike the dictionary path.
		/// </summary>
		protected void ConvertNDOParameters(NDOParameter[] parameters)
		{
			if (parameters != null && parameters.Length > 0)
			{
				foreach (NDOParameter p in parameters)
				{
					this.parameters[p.ParameterName] = p;
				}
			}
		}

		/// <summary>
		/// The first array stored under a key stays; a later call with the same key leaves the
		/// cache untouched.
		/// </summary>
		protected void CacheParameters(string key, IDbDataParameter[] cachedParameters)
		{
			if (!paramCache.Contains(key))
			{
				paramCache[key] = cachedParameters;
			}
		}

		private string GetCachedKey()
		{
			StringBuilder key = (new StringBuilder()).Append(conn.ConnectionString).Append(":").Append(this.CommandText);
			StringBuilder keyBuilder;
			keyBuilder = key.Append(this.parameters.Count.ToString());
			foreach (string paramName in this.parameters.AllKeys)
			{
				keyBuilder.Append(":").Append(paramName);
			}
			return keyBuilder.ToString();
		}

		/// <summary>
		/// Builds the template set on the first use of a key and hands out clones afterwards, so
		/// values assigned for one run never reach the cached objects.
		/// </summary>
		protected virtual IDbDataParameter[] GetCachedParameterSet()
		{
			string key = GetCachedKey();
			IDbDataParameter[] originalParameters = null;
			if (!paramCache.Contains(key))
			{
				originalParameters = CreateParamterSet();
				CacheParameters(key, originalParameters);
			}
			// Read back from the cache, not from the local result, so a set stored earlier by
			// another statement under the same key is the one used.
			originalParameters = paramCache[key] as IDbDataParameter[];
			if (originalParameters == null || originalParameters.Length < 1)
			{
				// An empty template yields null, which PrepareCommand reports as a failure to
				// create parameters.
				return null;
			}
			// Clones are returned because ADO.NET providers generally allow a parameter object in
			// only one command's collection at a time, and the cached templates must stay
			// unattached.
			return CloneParameters(originalParameters);
		}

		/// <summary>
		/// Relies on AllKeys and Values listing entries in the same order, since index i pairs a
		/// name with its value.
		/// </summary>
		private IDbDataParameter[] CreateParamterSet()
		{
			IDbDataParameter[] commandParameters = new IDbDataParameter[this.parameters.Count];

			string[] paramNames = this.parameters.AllKeys;
			Array paramValues = this.parameters.Values;
			for (int i = 0; i < paramNames.Length; i++)
			{
				object pName = paramNames[i];
				object pValue = paramValues.GetValue(i);
				if (pValue is NDOParameter)
				{
					NDOParameter ndoParameter = pValue as NDOParameter;
					// An NDOParameter carries its own settings, so the driver builds the provider
					// parameter from the whole object.
					commandParameters[i] = Db.Driver.CreateParameter(ndoParameter); 
				}
				else
				{
					// A plain value gives only the name here; AssignParameterValues sets the value
					// afterwards.
					commandParameters[i] = Db.Driver.CreateParameter(pName.ToString());
				}
			}
			return commandParameters;
		}

		/// <summary> 
		/// 克隆参数集 
		/// </summary> 
		/// <param name="originalParameters">原参数集</param> 
		/// <returns>克隆后的参数集</returns> 
		protected IDbDataParameter[] CloneParameters(IDbDataParameter[] originalParameters)
		{
			IDbDataParameter[] clonedParameters = new IDbDataParameter[originalParameters.Length];

			for (int i = 0; i < originalParameters.Length; i++)
				clonedParameters[i] = (IDbDataParameter)((ICloneable)originalParameters[i]).Clone();

			return clonedParameters;
		}

		/// <summary> 
		/// 清空缓存 
		/// </summary> 
		protected void ClearCache()
		{
			// Empties the shared static cache for every statement, not just this one.
			paramCache.Clear();
		}
		/// <summary> 
		/// Add a set of parameters to the DbCommand. 
		/// Interact with IDataParameter from .NET Framework 
		/// </summary> 
		/// <param name="commandParameters">parameter列表</param> 
		private void AttachParameters(IDbDataParameter[] commandParameters)
		{
			if (this.cmd == null)
				throw new ArgumentNullException("command");

			if (commandParameters != null)
			{
				foreach (IDbDataParameter p in commandParameters)
				{
					// Null slots in the array are skipped rather than added to the command.
					if (p != null)
					{
						this.cmd.Parameters.Add(p);
					}
				}
			}
		}


		/// <summary>通过列表为sqlparameter对象赋值
		/// <param name="commandParameters">parameter列表</param>
		/// <param name="parameterValues">为参数赋值列表</param>
		/// </summary>
		private void AssignParameterValues(IDbDataParameter[] commandParameters, object[] parameterValues)
		{
			// A null array on either side is treated as nothing to assign.
			if (commandParameters == null || parameterValues == null)
			{
				// Do nothing if we get no data				
				return;
			}

			// We must have the same number of values as we pave parameters to put them in				
			if (commandParameters.Length != parameterValues.Length)
			{
				// Each value goes to the parameter at the same position, so a count mismatch would
				// pair values with the wrong names.
				throw new ArgumentException("Parameter count does not match Parameter Value count.");
			}

			// Iterate through the IDataParameters, assigning the values from the corresponding position in the                
			// value array				
			for (int i = 0, j = commandParameters.Length; i < j; i++)
			{
				// A null value is sent as DBNull.Value, the database NULL; for example, {@id: 5,
				// @name: null} assigns 5 and DBNull.
				if (parameterValues[i] == null)
				{
					commandParameters[i].Value = DBNull.Value;
				}
				else if (parameterValues[i] is NDOParameter)
				{
					NDOParameter paramter = parameterValues[i] as NDOParameter;
					// Output parameters keep the value the driver gave them, because their value
					// comes back from the database.
					if (paramter.Direction != ParameterDirection.Output)
						commandParameters[i].Value = paramter.Value;
				}
				else
				{
					commandParameters[i].Value = parameterValues[i];
				}
			}
		}
		/// <summary>
		/// 创建并选取Command对象
		/// </summary>
		protected virtual void PrepareCommand()
		{
			// Throws before any connection work when the command has no text.
			ArgumentValidation.CheckForEmptyString(cmd.CommandText, "CommandText");
			// A reader's run may leave its parameters on the command; each run starts with its own.
			cmd.Parameters.Clear();
			// A connection set on the command by a subclass or caller is left in place.
			if (this.cmd.Connection == null)
			{
				cmd.Connection = conn;   //如果为设置Connection属性，则设为pool中的conn
			}
			cmd.CommandTimeout = Db.CommandTimeout;
			// Either branch leaves the connection usable; beginning the transaction has to come
			// first so that the check below finds it.
			if (autoTrans)
			{
				Db.BeginTransaction();
			}
			else
			{
				Db.Open();
			}
			// Enlists the command in whatever transaction the manager holds, whether it was begun
			// just now or earlier by other code.
			if (Db.Transaction != null)
			{
				cmd.Transaction = Db.Transaction;
			}

			if (this.parameters != null && this.parameters.Count > 0)
			{
				IDbDataParameter[] cachedParameters = null;
				// With caching off, a fresh parameter set is built for each run instead of cloning
				// a cached template.
				if (Db.IsEnableParamCache)
				{
					cachedParameters = GetCachedParameterSet();
				}
				else
				{
					cachedParameters = CreateParamterSet();
				}
				if (cachedParameters == null)
				{
					throw new ArgumentException("创建 Sql Parameter 失败！");
				}
				// Guards against a cached template that no longer matches the current parameter
				// collection.
				if (cachedParameters.Length != this.parameters.Count)
				{
					throw new ArgumentException("Sql Parameter count does not match Parameter count.");
				}
				object[] values = new object[cachedParameters.Length];
				// Copies the values in the same key order that was used to build the parameter
				// set, so that positions line up in AssignParameterValues.
				this.parameters.Values.CopyTo(values, 0);
				AssignParameterValues(cachedParameters, values);

				// Attach the parameters to the command object
				this.AttachParameters(cachedParameters);
			}
			if (this.isPrepare && Db.Driver.SupportPrepareCommand)
			{
				// Runs only when IsPrepare is on and the driver reports support; an exception from
				// Prepare is swallowed and the command still runs unprepared.
				try
				{
					cmd.Prepare(); //编译,不明白的话，请参考 .net cmd.prepare参考文档
				}
				catch (Exception)
				{

				}
			}

		}

		/// <summary>
		/// The adapter as a DbDataAdapter, for the Fill overloads that IDbDataAdapter lacks: the Jet
		/// adapter is a wrapper and hands over the OleDbDataAdapter it holds.
		/// </summary>
		protected static DbDataAdapter ToDbDataAdapter(IDbDataAdapter adapter)
		{
			NDO.Jet.JetDbDataAdapter jetAdapter = adapter as NDO.Jet.JetDbDataAdapter;
			// Adapters other than the Jet wrapper are cast directly, so an adapter that does not
			// derive from DbDataAdapter throws InvalidCastException here.
			return jetAdapter != null ? jetAdapter.DbDataAdapter : (DbDataAdapter)adapter;
		}

		/// <summary>
		/// Returns null when the driver provides no adapter; otherwise the command has been fully
		/// prepared, with the connection open and parameters attached, before it becomes the
		/// SelectCommand.
		/// </summary>
		protected virtual IDbDataAdapter PrepareAdapter()
		{
			IDbDataAdapter adapter = null;
			try
			{
				adapter = Db.Driver.CreateDataAdapter();
				if (adapter == null)
				{
					return null;
				}
				PrepareCommand();
				if (cmd == null)
				{
					return null;
				}
				adapter.SelectCommand = cmd;
			}
			catch (Exception e)
			{
				throw e;
			}
			return adapter;
		}

		#region properties
		/// <summary>
		/// Only requests preparation; PrepareCommand also needs the driver's SupportPrepareCommand
		/// to be true.
		/// </summary>
		public bool IsPrepare
		{
			get
			{
				return isPrepare;
			}
			set
			{
				isPrepare = value;
			}
		}

		public bool AutoTrans
		{
			get { return autoTrans; }
			set { autoTrans = value; }
		}

		public IDbManager DbManager
		{
			get
			{
				return Db;
			}
		}
		/// <summary>
		/// Replacing the collection changes what the next run binds; the next execution clears it
		/// in place rather than creating a new one.
		/// </summary>
		public NameObjectCollection Parameters
		{
			get
			{
				return parameters;
			}
			set
			{
				parameters = value;
			}
		}
		/// <summary>
		/// Writes straight through to the command, so setting the text between runs reuses the same
		/// command object.
		/// </summary>
		public string CommandText
		{
			get
			{
				return cmd.CommandText;
			}
			set
			{
				ArgumentValidation.CheckForEmptyString(value, "CommandText");
				cmd.CommandText = value;
			}
		}
		#endregion

		#region 执行命令
		/// <summary>
		/// Returns the number of affected rows, or -1 if the command is missing; the finally block
		/// always clears parameters, so a failed run also forgets them.
		/// </summary>
		public int Update()
		{
			int n = -1;
			try
			{
				PrepareCommand();
				if (cmd == null)
				{
					return n;
				}
				// Many providers report -1 for statements that affect no rows in a countable way,
				// such as a SELECT.
				n = cmd.ExecuteNonQuery();
				// Closed before PostExecuted, so the hook runs without the connection under
				// AutoClose.
				if (Db.AutoClose)
				{
					Db.Close();
				}
				PostExecuted();
			}
			catch (Exception e)
			{
				if (Db.AutoClose)
				{
					Db.Close();
				}
				throw e;
			}
			finally
			{
				// Clears both the provider parameters and the collected ones, so the command
				// carries nothing into the next run.
				this.cmd.Parameters.Clear();
				this.parameters.Clear();
			}
			return n;
		}
		public int Update(string commandText)
		{
			CommandText = commandText;
			return Update();
		}
		/// <summary>
		/// Entries are added with their keys converted to strings; a null dictionary makes the
		/// foreach in ConvertDictionary throw.
		/// </summary>
		public int UpdateByParams(IDictionary parameters)
		{
			ConvertDictionary(parameters);
			return Update();
		}
		public int UpdateByParams(string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			return Update();
		}
		/// <summary>
		/// True only when at least one row was affected; a result of 0 or -1 gives false.
		/// </summary>
		public bool NonQueryBool(NDOParameter[] parameters)
		{
			ConvertNDOParameters(parameters);
			return Update() > 0;
		}
		public bool NonQueryBool(string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return Update() > 0;
		}
		public int Update(NDOParameter[] parameters)
		{
			ConvertNDOParameters(parameters);
			return Update();
		}
		public int Update(string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return Update();
		}

		public IDataReader GetReader(string commandText)
		{
			CommandText = commandText;
			return GetReader();
		}
		/// <summary>
		/// The caller owns the returned reader and must close it; under AutoClose without a
		/// transaction, closing it also closes the connection.
		/// </summary>
		public IDataReader GetReader()
		{
			IDataReader returnReader = null;
			try
			{
				PrepareCommand();
				if (cmd == null)
				{
					return null;
				}
				// With AutoClose the connection is closed when the reader is closed, since it
				// cannot be closed here while the caller still reads; an open transaction keeps it.
				if (Db.AutoClose && Db.Transaction == null) //如果是关闭连接
				{
					returnReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);  //每次都要让ExecuteReader独享资源
				}
				else  //如果是使用连接池
				{
					returnReader = cmd.ExecuteReader();
				}
				// PostExecuted runs while the reader is still open and unread.
				PostExecuted();
			}
			catch (Exception e)
			{
				if (Db.AutoClose)
				{
					Db.Close();
				}
				throw e;
			}
			finally
			{
				// For the OleDb driver the command's parameters are left attached while the reader
				// is open, and the next run's PrepareCommand clears them; the statement's own
				// collection is cleared now.
				if (!(Db.Driver is OledbDriver))
				{
					// Other drivers have already copied the parameter values into the executing
					// command, so detaching them now does not disturb the open reader.
					this.cmd.Parameters.Clear();
				}
				this.parameters.Clear();
			}
			return returnReader;
		}


		public IDataReader GetReaderByParams(IDictionary parameters)
		{
			ConvertDictionary(parameters);
			return GetReader();
		}
		public IDataReader GetReaderByParams(NDOParameter[] parameters)
		{
			ConvertNDOParameters(parameters);
			return GetReader();
		}
		public IDataReader GetReaderByParams(string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			return GetReader();
		}
		public IDataReader GetReaderByParams(string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return GetReader();
		}
		/// <summary>
		/// Uses Add, with each key converted through ToString, so parameter names come from the
		/// dictionary's keys as written.
		/// </summary>
		private void ConvertDictionary(IDictionary parameters)
		{
			foreach (DictionaryEntry entry in parameters)
			{
				this.parameters.Add(entry.Key.ToString(), entry.Value);
			}
		}

		/// <summary>
		/// Reads a row from the reader into a new Map; how the reader is closed is left to
		/// DataHelper.FillObjectByManaged.
		/// </summary>
		public Map GetRowMap()
		{
			IDataReader reader = GetReader();
			Map bean = new Map();
			DataHelper.FillObjectByManaged(reader, bean);
			return bean;
		}
		public Map GetRowMap(string commandText)
		{
			CommandText = commandText;
			return GetRowMap();
		}
		public Map GetRowMapByParams(IDictionary parameters)
		{
			ConvertDictionary(parameters);
			return GetRowMap();
		}
		public Map GetRowMapByParams(string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			return GetRowMap();
		}
		public Map GetRowMapByParams(NDOParameter[] parameters)
		{
			ConvertNDOParameters(parameters);
			return GetRowMap();
		}
		public Map GetRowMapByParams(string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return GetRowMap();
		}


		/// <summary>
		/// Pages through DbDataAdapter.Fill, which skips rows before startRecord (counted from
		/// zero) and keeps at most length rows; for example, startRecord 20 and length 10 load rows
		/// 21 to 30 of the result into tableName.
		/// </summary>
		public DataSet GetDataSet(string tableName, int startRecord, int length)
		{
			DataSet DS = null;
			try
			{
				IDbDataAdapter adapter = null;
				adapter = PrepareAdapter();
				if (adapter == null)
				{
					return null;
				}
				DS = new DataSet();
				// This Fill overload exists only on DbDataAdapter, which is why the adapter is
				// unwrapped first.
				ToDbDataAdapter(adapter).Fill(DS, startRecord, length, tableName);
				if (Db.AutoClose)
				{
					Db.Close();
				}
				PostExecuted();
			}
			catch (Exception e)
			{
				if (Db.AutoClose)
				{
					Db.Close();
				}
				throw e;
			}
			finally
			{
				this.cmd.Parameters.Clear();
				this.parameters.Clear();
			}
			return DS;
		}
		public DataSet GetDataSet(string commandText, string tableName, int startRecord, int length)
		{
			this.CommandText = commandText;
			return GetDataSet(tableName, startRecord, length);
		}
		/// <summary>
		/// Loads every result set of the command into a new DataSet, using the IDbDataAdapter
		/// interface directly.
		/// </summary>
		public DataSet GetDataSet()
		{
			DataSet DS = null;
			IDbDataAdapter adapter = null;
			try
			{
				adapter = PrepareAdapter();
				if (adapter == null)
				{
					return null;
				}
				DS = new DataSet();
				// The interface's Fill is enough here, so no unwrapping is needed, unlike in the
				// paged and table variants.
				adapter.Fill(DS);
				if (Db.AutoClose)
				{
					Db.Close();
				}
				PostExecuted();
			}
			catch (Exception e)
			{
				if (Db.AutoClose)
				{
					Db.Close();
				}
				throw e;
			}
			finally
			{
				this.cmd.Parameters.Clear();
				this.parameters.Clear();
			}
			return DS;
		}
		public DataSet GetDataSet(string commandText)
		{
			this.CommandText = commandText;
			return GetDataSet();
		}
		public DataSet GetDataSetByParams(string commandText, IDictionary parameters, string tableName, int startRecord, int length)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			return GetDataSet(tableName, startRecord, length);
		}
		public DataSet GetDataSetByParams(IDictionary parameters, string tableName, int startRecord, int length)
		{
			ConvertDictionary(parameters);
			return GetDataSet(tableName, startRecord, length);
		}
		public DataSet GetDataSetByParams(string commandText, NDOParameter[] parameters, string tableName, int startRecord, int length)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return GetDataSet(tableName, startRecord, length);
		}
		public DataSet GetDataSetByParams(NDOParameter[] parameters, string tableName, int startRecord, int length)
		{
			ConvertNDOParameters(parameters);
			return GetDataSet(tableName, startRecord, length);
		}
		public virtual DataSet GetDataSetByParams(IDictionary parameters)
		{
			ConvertDictionary(parameters);
			return GetDataSet();
		}
		public DataSet GetDataSetByParams(string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			return GetDataSet();
		}
		public virtual DataSet GetDataSetByParams(NDOParameter[] parameters)
		{
			ConvertNDOParameters(parameters);
			return GetDataSet();
		}
		public DataSet GetDataSetByParams(string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return GetDataSet();
		}

		public DataTable GetDataTable(string commandText)
		{
			CommandText = commandText;
			return GetDataTable();
		}

		/// <summary>
		/// Returns null when no adapter could be made; otherwise the table holds all rows of the
		/// first result set.
		/// </summary>
		public DataTable GetDataTable()
		{
			DataTable dt = null;
			IDbDataAdapter adapter = null;
			try
			{
				adapter = PrepareAdapter();
				if (adapter == null)
				{
					return null;
				}
				dt = new DataTable();
				// Fill(DataTable) is a DbDataAdapter member, so the Jet wrapper is unwrapped
				// first.
				ToDbDataAdapter(adapter).Fill(dt);
				if (Db.AutoClose)
				{
					Db.Close();
				}
				PostExecuted();
			}
			catch (Exception e)
			{
				if (Db.AutoClose)
				{
					Db.Close();
				}
				throw e;
			}
			finally
			{
				this.cmd.Parameters.Clear();
				this.parameters.Clear();
			}
			return dt;
		}
		public DataTable GetDataTableByParams(string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			return GetDataTable();
		}
		public DataTable GetDataTableByParams(IDictionary parameters)
		{
			ConvertDictionary(parameters);
			return GetDataTable();
		}
		public DataTable GetDataTableByParams(string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return GetDataTable();
		}
		public DataTable GetDataTableByParams(NDOParameter[] parameters)
		{
			ConvertNDOParameters(parameters);
			return GetDataTable();
		}
		public DataView GetDataView(string commandText)
		{
			CommandText = commandText;
			return GetDataView();
		}
		/// <summary>
		/// Returns the default view of a freshly filled table, so sorting or filtering the view
		/// affects only that table.
		/// </summary>
		public DataView GetDataView()
		{
			DataTable dt = GetDataTable();
			if (dt != null)
			{
				return dt.DefaultView;
			}
			return null;
		}
		public DataView GetDataViewByParams(IDictionary parameters)
		{
			ConvertDictionary(parameters);
			return GetDataView();
		}
		public DataView GetDataViewByParams(string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			return GetDataView();
		}
		public DataView GetDataViewByParams(NDOParameter[] parameters)
		{
			ConvertNDOParameters(parameters);
			return GetDataView();
		}
		public DataView GetDataViewByParams(string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return GetDataView();
		}

		public DataRow GetDataRow(string commandText)
		{
			CommandText = commandText;
			return GetDataRow();
		}
		/// <summary>
		/// Returns the first row, or null when the query returned no rows; the row stays attached
		/// to its DataTable.
		/// </summary>
		public DataRow GetDataRow()
		{
			DataTable dt = GetDataTable();
			if (dt != null && dt.Rows.Count >= 1)
			{
				return dt.Rows[0];
			}
			return null;
		}
		public DataRow GetDataRowByParams(IDictionary parameters)
		{
			ConvertDictionary(parameters);
			return GetDataRow();
		}
		public DataRow GetDataRowByParams(string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			return GetDataRow();
		}
		public DataRow GetDataRowByParams(NDOParameter[] parameters)
		{
			ConvertNDOParameters(parameters);
			return GetDataRow();
		}
		public DataRow GetDataRowByParams(string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return GetDataRow();
		}
		public object GetScalar(string commandText)
		{
			CommandText = commandText;
			return GetScalar();
		}
		/// <summary>
		/// ExecuteScalar yields the first column of the first row, null when there are no rows, and
		/// DBNull.Value when that cell is a database NULL.
		/// </summary>
		public object GetScalar()
		{
			object returnValue = null;
			try
			{
				PrepareCommand();
				if (cmd == null)
				{
					return null;
				}
				returnValue = cmd.ExecuteScalar();
				if (Db.AutoClose)
				{
					Db.Close();
				}
				PostExecuted();
			}
			catch (Exception e)
			{
				if (Db.AutoClose)
				{
					Db.Close();
				}
				throw e;
			}
			finally
			{
				this.cmd.Parameters.Clear();
				this.parameters.Clear();
			}
			return returnValue;
		}
		/// <summary>
		/// 获取单值，如获取整数
		/// </summary>
		/// <param name="parameters">参数</param>
		/// <returns>单值</returns>
		public object GetScalarByParams(IDictionary parameters)
		{
			ConvertDictionary(parameters);
			return GetScalar();
		}
		public object GetScalarByParams(string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			return GetScalar();
		}
		public object GetScalarByParams(NDOParameter[] parameters)
		{
			ConvertNDOParameters(parameters);
			return GetScalar();
		}
		public object GetScalarByParams(string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			return GetScalar();
		}

		/// <summary>
		/// 用数据集填充客户端内存里的数据集
		/// </summary>
		/// <param name="commandText">sql语句</param>
		/// <param name="ds">数据集</param>
		/// <param name="tableName">数据集中的表名</param>
		public void FillDataSet(string commandText, DataSet ds, string tableName)
		{
			this.CommandText = commandText;
			FillDataSet(ds, tableName);
		}
		/// <summary>
		/// 用数据集填充客户端内存里的数据集
		/// </summary>
		/// <param name="ds">数据集</param>
		/// <param name="tableName">数据集中的表名</param>
		public void FillDataSet(DataSet ds, string tableName)
		{
			// Does nothing, without executing, when the DataSet is null or does not already
			// contain a table with this name.
			if (ds == null || ds.Tables[tableName] == null)
			{
				return;
			}
			IDbDataAdapter adapter = null;
			try
			{
				adapter = PrepareAdapter();
				if (adapter == null)
				{
					return;
				}
				// Rows are added to the existing table, so calling it again appends to or merges
				// with what was filled before.
				ToDbDataAdapter(adapter).Fill(ds, tableName);
				if (Db.AutoClose)
				{
					Db.Close();
				}
				PostExecuted();
			}
			catch (Exception e)
			{
				if (Db.AutoClose)
				{
					Db.Close();
				}
				throw e;
			}
			finally
			{
				this.cmd.Parameters.Clear();
				this.parameters.Clear();
			}
		}
		public void FillDataSetByParams(IDictionary parameters, DataSet ds, string tableName)
		{
			ConvertDictionary(parameters);
			FillDataSet(ds, tableName);
		}
		public void FillDataSetByParams(string commandText, IDictionary parameters, DataSet ds, string tableName)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			FillDataSet(ds, tableName);
		}
		public void FillDataSetByParams(NDOParameter[] parameters, DataSet ds, string tableName)
		{
			ConvertNDOParameters(parameters);
			FillDataSet(ds, tableName);
		}
		public void FillDataSetByParams(string commandText, NDOParameter[] parameters, DataSet ds, string tableName)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			FillDataSet(ds, tableName);
		}
		/// <summary>
		/// 用数据集填充客户端内存里的数据表
		/// </summary>
		/// <param name="commandText">sql语句</param>
		/// <param name="tb">数据表</param>
		public void FillDataTable(string commandText, DataTable tb)
		{
			CommandText = commandText;
			FillDataTable(tb);
		}
		/// <summary>
		/// 用数据集填充客户端内存里的数据表
		/// </summary>
		/// <param name="tb">数据表</param>
		public void FillDataTable(DataTable tb)
		{
			// A null table returns at once without running the command.
			if (tb == null)
			{
				return;
			}
			IDbDataAdapter adapter = null;
			try
			{
				adapter = PrepareAdapter();
				if (adapter == null)
				{
					return;
				}
				// Fills the caller's table in place, so rows already in it are kept and new rows
				// are added alongside them.
				ToDbDataAdapter(adapter).Fill(tb);
				if (Db.AutoClose)
				{
					Db.Close();
				}
				PostExecuted();
			}
			catch (Exception e)
			{
				if (Db.AutoClose)
				{
					Db.Close();
				}
				throw e;
			}
			finally
			{
				this.cmd.Parameters.Clear();
				this.parameters.Clear();
			}
		}
		public void FillDataTableByParams(IDictionary parameters, DataTable tb)
		{
			ConvertDictionary(parameters);
			FillDataTable(tb);
		}
		public void FillDataTableByParams(string commandText, IDictionary parameters, DataTable tb)
		{
			CommandText = commandText;
			ConvertDictionary(parameters);
			FillDataTable(tb);
		}
		public void FillDataTableByParams(NDOParameter[] parameters, DataTable tb)
		{
			ConvertNDOParameters(parameters);
			FillDataTable(tb);
		}
		public void FillDataTableByParams(string commandText, NDOParameter[] parameters, DataTable tb)
		{
			CommandText = commandText;
			ConvertNDOParameters(parameters);
			FillDataTable(tb);
		}

		#endregion

		#region implement IStatement
		/// <summary>
		/// 设置参数
		/// </summary>
		/// <param name="parameterName">参数名称</param>
		/// <param name="value">值</param>
		/// <returns>本身</returns>		
		[Obsolete("该方法已经被MakeInParam(string parameterName, object value)方法代替了!")]
		public virtual IStatement setParameter(string parameterName, object value)
		{
			// CommandText must be set before any parameter is added, or this check throws.
			ArgumentValidation.CheckForEmptyString(parameterName, "parameterName");
			ArgumentValidation.CheckForEmptyString(this.CommandText, "CommandText");
			// If the name is already present, the first value stays and the new one is ignored.
			if (!this.parameters.Contains(parameterName))
			{
				this.parameters.Add(parameterName, value);
			}
			return this;
		}
		/// <summary>
		/// 设置参数，默认为输入参数
		/// </summary>
		/// <param name="parameterName">参数名</param>
		/// <param name="value">值</param>
		/// <returns>IStatement</returns>
		public virtual IStatement MakeInParam(string parameterName, object value)
		{
			// Same rules as setParameter: a command text is required first, and a repeated name
			// keeps its earlier value.
			ArgumentValidation.CheckForEmptyString(parameterName, "parameterName");
			ArgumentValidation.CheckForEmptyString(this.CommandText, "CommandText");
			if (!this.parameters.Contains(parameterName))
			{
				this.parameters.Add(parameterName, value);
			}
			return this;
		}
		/// <summary>
		/// 设置参数
		/// </summary>
		/// <param name="parameter">参数对象</param>
		/// <returns>IStatement</returns>
		public IStatement MakeParam(NDOParameter parameter)
		{
			// The whole NDOParameter is stored rather than its value, so CreateParamterSet builds
			// a provider parameter from its type, size and direction settings.
			ArgumentValidation.CheckForNullReference(parameter, "paramter");
			ArgumentValidation.CheckForEmptyString(parameter.ParameterName, "parameterName");
			ArgumentValidation.CheckForEmptyString(this.CommandText, "CommandText");
			if (!this.parameters.Contains(parameter.ParameterName))
			{
				// A parameter whose name is already collected is dropped, so the earlier one keeps
				// its settings.
				this.parameters.Add(parameter.ParameterName, parameter);
			}
			return this;
		}
		/// <summary>
		/// 设置参数
		/// </summary>
		/// <param name="parameterName">参数名</param>
		/// <param name="value">值</param>
		/// <param name="dbType">数据类型</param>
		/// <param name="size">长度</param>
		/// <param name="direction">参数方向</param>
		/// <returns>IStatement</returns>
		public IStatement MakeParam(string parameterName, object value, DbType dbType, int size, ParameterDirection direction)
		{
			// Wraps the arguments in an NDOParameter, so a parameter created here follows the same
			// rules as MakeParam(NDOParameter).
			return MakeParam(new NDOParameter(parameterName, value, dbType, size, direction));
		}

		/// <summary>
		/// 设置输入参数
		/// </summary>
		/// <param name="parameterName">参数名</param>
		/// <param name="dbType">数据类型</param>
		/// <param name="size">长度</param>
		/// <param name="value">值</param>
		/// <returns>IStatement</returns>
		public IStatement MakeInParam(string parameterName, DbType dbType, int size, object value)
		{
			// Fixes the direction to Input, so AssignParameterValues always sets this parameter's
			// value.
			return MakeParam(new NDOParameter(parameterName, value, dbType, size, ParameterDirection.Input));
		}

		#region *sql 含有返回集的方法*
		/// <summary>
		/// Maps each row of the reader to an instance of entityType and returns the resulting list.
		/// </summary>
		public IList ForList(System.Type entityType)
		{
			IDataReader reader = GetReader();
			// The reader is closed after mapping; the connection goes with it only under AutoClose.
			return DataHelper.PopulateObjectSet(entityType, ref reader, true);
		}
		public IList ForList(System.Type entityType, string commandText)
		{
			CommandText = commandText;
			IDataReader reader = GetReader();
			return DataHelper.PopulateObjectSet(entityType, ref reader, true);
		}
		public IList ForList(System.Type entityType, NDOParameter[] parameters)
		{
			IDataReader reader = GetReaderByParams(parameters);
			return DataHelper.PopulateObjectSet(entityType, ref reader, true);
		}
		public IList ForList(System.Type entityType, string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			IDataReader reader = GetReaderByParams(parameters);
			return DataHelper.PopulateObjectSet(entityType, ref reader, true);
		}
		public IList ForList(System.Type entityType, IDictionary parameters)
		{
			IDataReader reader = GetReaderByParams(parameters);
			return DataHelper.PopulateObjectSet(entityType, ref reader, true);
		}
		public IList ForList(System.Type entityType, string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			IDataReader reader = GetReaderByParams(parameters);
			return DataHelper.PopulateObjectSet(entityType, ref reader, true);
		}
		/// <summary>
		/// Passes startRecord and length to DataHelper.FillObjectSet, which applies the paging
		/// while reading rows from the open reader.
		/// </summary>
		public IList ForList(System.Type entityType, int startRecord, int length)
		{
			IDataReader reader = GetReader();
			IList list = new ArrayList();
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
			return list;
		}
		public IList ForList(System.Type entityType, string commandText, int startRecord, int length)
		{
			CommandText = commandText;
			return ForList(entityType, startRecord, length);
		}
		public IList ForList(System.Type entityType, NDOParameter[] parameters, int startRecord, int length)
		{
			IDataReader reader = GetReaderByParams(parameters);
			IList list = new ArrayList();
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
			return list;
		}
		public IList ForList(System.Type entityType, string commandText, NDOParameter[] parameters, int startRecord, int length)
		{
			CommandText = commandText;
			IDataReader reader = GetReaderByParams(parameters);
			IList list = new ArrayList();
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
			return list;
		}
		public IList ForList(System.Type entityType, IDictionary parameters, int startRecord, int length)
		{
			IDataReader reader = GetReaderByParams(parameters);
			IList list = new ArrayList();
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
			return list;
		}
		public IList ForList(System.Type entityType, string commandText, IDictionary parameters, int startRecord, int length)
		{
			CommandText = commandText;
			IDataReader reader = GetReaderByParams(parameters);
			IList list = new ArrayList();
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
			return list;
		}
		public void FillList(IList list, System.Type entityType)
		{
			// Both arguments are checked before the command runs, so a null list or type fails
			// without touching the database.
			ArgumentValidation.CheckForNullReference(list, "list");
			ArgumentValidation.CheckForNullReference(entityType, "entityType");
			IDataReader reader = GetReader();
			DataHelper.FillObjectSet(list, entityType, ref reader, true);
		}
		public void FillList(IList list, System.Type entityType, string commandText)
		{
			CommandText = commandText;
			FillList(list, entityType);
		}
		public void FillList(IList list, System.Type entityType, NDOParameter[] parameters)
		{
			ArgumentValidation.CheckForNullReference(list, "list");
			ArgumentValidation.CheckForNullReference(entityType, "entityType");
			IDataReader reader = GetReaderByParams(parameters);
			DataHelper.FillObjectSet(list, entityType, ref reader, true);
		}
		public void FillList(IList list, System.Type entityType, string commandText, NDOParameter[] parameters)
		{
			CommandText = commandText;
			FillList(list, entityType, parameters);
		}
		public void FillList(IList list, System.Type entityType, IDictionary parameters)
		{
			ArgumentValidation.CheckForNullReference(list, "list");
			ArgumentValidation.CheckForNullReference(entityType, "entityType");
			IDataReader reader = GetReaderByParams(parameters);
			DataHelper.FillObjectSet(list, entityType, ref reader, true);
		}
		public void FillList(IList list, System.Type entityType, string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			FillList(list, entityType, parameters);
		}
		/// <summary>
		/// This paged form runs the query without first checking list or entityType.
		/// </summary>
		public void FillList(IList list, System.Type entityType, int startRecord, int length)
		{
			IDataReader reader = GetReader();
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
		}
		public void FillList(IList list, System.Type entityType, string commandText, int startRecord, int length)
		{
			CommandText = commandText;
			IDataReader reader = GetReader();
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
		}
		public void FillList(IList list, System.Type entityType, NDOParameter[] parameters, int startRecord, int length)
		{
			IDataReader reader = GetReaderByParams(parameters);
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
		}
		public void FillList(IList list, System.Type entityType, string commandText, NDOParameter[] parameters, int startRecord, int length)
		{
			CommandText = commandText;
			IDataReader reader = GetReaderByParams(parameters);
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
		}
		public void FillList(IList list, System.Type entityType, IDictionary parameters, int startRecord, int length)
		{
			IDataReader reader = GetReaderByParams(parameters);
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
		}
		public void FillList(IList list, System.Type entityType, string commandText, IDictionary parameters, int startRecord, int length)
		{
			CommandText = commandText;
			IDataReader reader = GetReaderByParams(parameters);
			DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, true);
		}

		/// <summary>
		/// The type check comes before GetReader, so a null type fails before anything is executed.
		/// </summary>
		public object ForEntity(System.Type entityType)
		{
			ArgumentValidation.CheckForNullReference(entityType, "entityType");
			return DataHelper.PopulateObjectByManaged(GetReader(), entityType, true, true);
		}
		public object ForEntity(System.Type entityType, string commandText)
		{
			ArgumentValidation.CheckForNullReference(entityType, "entityType");
			CommandText = commandText;
			return DataHelper.PopulateObjectByManaged(GetReader(), entityType, true, true);
		}
		public object ForEntity(System.Type entityType, NDOParameter[] parameters)
		{
			ArgumentValidation.CheckForNullReference(entityType, "entityType");
			return DataHelper.PopulateObjectByManaged(GetReaderByParams(parameters), entityType, true, true);
		}
		public object ForEntity(System.Type entityType, string commandText, NDOParameter[] parameters)
		{
			// CommandText is assigned before the type check, so a null entityType still leaves the
			// new text on the statement.
			CommandText = commandText;
			ArgumentValidation.CheckForNullReference(entityType, "entityType");
			return DataHelper.PopulateObjectByManaged(GetReaderByParams(parameters), entityType, true, true);
		}
		public object ForEntity(System.Type entityType, IDictionary parameters)
		{
			ArgumentValidation.CheckForNullReference(entityType, "entityType");
			return DataHelper.PopulateObjectByManaged(GetReaderByParams(parameters), entityType, true, true);
		}
		public object ForEntity(System.Type entityType, string commandText, IDictionary parameters)
		{
			CommandText = commandText;
			ArgumentValidation.CheckForNullReference(entityType, "entityType");
			return DataHelper.PopulateObjectByManaged(GetReaderByParams(parameters), entityType, true, true);
		}
		#endregion
		#region IDisposable 成员

		/// <summary>
		/// Standard dispose pattern: it releases resources once and then tells the garbage
		/// collector that no finalizer call is needed.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Disposes the manager, the connection and the command only when called from Dispose; with
		/// disposing false it does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Db != null)
				{
					((DbManager)Db).Dispose();
				}
				conn.Dispose();
				cmd.Dispose();
				// Clearing the manager reference makes the null check above skip the manager on a
				// later call.
				this.Db = null;
			}
		}

		#endregion
		#endregion
	}
}
