/*
 * Runs stored procedures on the base class's command and connection, returning row counts,
 * scalars, readers, DataSets, DataTables or entity lists. Every execution method prepares the
 * command first. With no values, or with NDOParameter values, it defers to the base preparation;
 * plain positional values are matched against parameters derived from the procedure, optionally
 * cached per connection string and procedure name. After executing, PostExecuted copies every
 * non-input parameter into outParameters, which the typed getters read. Non-reader runs clear the
 * command's parameters in a finally block, while reader runs leave them so output values can be
 * read once the reader closes.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Text;
using NDO.Common;

namespace NDO.Impl
{
    public class Procedure : AbstractStatement , IProcedure
    {
        /// <summary>
        /// Keyed by the parameter name exactly as the command reports it, so it includes any driver
        /// prefix. It is cleared and refilled by every execution, and again when it is read after
        /// a reader's run.
        /// </summary>
        private IDictionary outParameters = new HybridDictionary();

        /// <summary>
        /// Reading this property can refresh the dictionary, so a read right after GetReader may
        /// differ from one taken after the reader is closed.
        /// </summary>
        public IDictionary OutParams
        {
            get
            {
                // Parameters still on the command belong to a reader's run; the provider sets
                // their output values when the reader closes, so they are read again here.
                if (cmd != null && cmd.Parameters.Count > 0)
                    PostExecuted();
                return outParameters;
            }
        }
        /// <summary>
        /// CommandText therefore names a procedure, and that name is also the second half of the
        /// cache key built by GetSPCacheKey.
        /// </summary>
        public override CommandType CommandType
        {
            get{ return CommandType.StoredProcedure; }
        }

        public Procedure()
        {
        }

        public Procedure(IDbManager db)
            : base(db)
        {
        }

        public Procedure(IDbManager db ,string commandText)
            : base(db, commandText)
        {
        }

        public Procedure(string connectionString)
            : base(connectionString)
        {
        }

        public Procedure(string connectionString, string commandText)
            : base(connectionString, commandText)
        {
        }


        #region private

        /// <summary>
        /// Pairs the connection string with the procedure name, for example "cs:Orders_Get" for
        /// connection string "cs". The same procedure on two databases therefore gets separate
        /// cache entries.
        /// </summary>
        private string GetSPCacheKey()
        {
            return new StringBuilder(conn.ConnectionString).Append(":").Append(CommandText).ToString();
        }
        /// <summary>
        /// Clones are added rather than the cached instances, so the values AssignParameterValues
        /// writes for this run land on the clones and the cached set stays unchanged for later
        /// runs. A missing or empty cache entry adds nothing, so for any non-empty value list the
        /// count check in PrepareSPParameter then throws.
        /// </summary>
        private void AddParametersFromCache()
        {
            string cacheKey = GetSPCacheKey();

            IDbDataParameter[] cachedParams = paramCache[cacheKey] as IDbDataParameter[];

            if (cachedParams == null || cachedParams.Length < 1)
                return;
            IDbDataParameter[] clonedParams = CloneParameters(cachedParams);
           
            foreach (IDbDataParameter parameter in clonedParams)
            {
                cmd.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Values are positional: value i goes to command parameter i plus
        /// UserParametersStartIndex. With a start index of 1, values[0] fills parameter 1 and
        /// parameter 0 gets no value.
        /// </summary>
        private void AssignParameterValues(object[] values)
        {
            int startParamsIndex =Db.Driver.UserParametersStartIndex;

            for (int i = 0; i < values.Length; i++)
            {
                int paramIndex = i + startParamsIndex;
                IDbDataParameter parameter = cmd.Parameters[paramIndex] as IDbDataParameter;

                Db.Driver.SetParameterValue(parameter, values[i]);
            }
        }

        /// <summary>
        /// With caching on, the first call for a key derives and stores the parameters, and later
        /// calls reuse clones of them. With caching off, every call derives again.
        /// </summary>
        private void PrepareSPParameter(object[] ps)
        {
            if (ps == null || ps.Length < 1)
                return;
            if (Db.IsEnableParamCache)
            {
                string cacheKey = GetSPCacheKey();

                if (!paramCache.Contains(cacheKey))
                {
                    // Derivation fills cmd.Parameters, which is then copied into an array for the
                    // cache; the command keeps the derived parameters for this run.
                    Db.Driver.DeriveParameters(cmd);
                    IDbDataParameter[] spParam = new IDbDataParameter[cmd.Parameters.Count];
                    cmd.Parameters.CopyTo(spParam, 0);
                    CacheParameters(cacheKey, spParam);
                }
                else
                    AddParametersFromCache();
            }
            else
                Db.Driver.DeriveParameters(cmd);

            // Every derived parameter from the start index on needs a value. With a start index of
            // 1 and 4 derived parameters, exactly 3 values pass; 2 or 4 throw before anything
            // executes.
            if (((cmd.Parameters).Count) != ps.Length + Db.Driver.UserParametersStartIndex)
                throw new ArgumentException("Sql Parameter count does not match Parameter count.");

            AssignParameterValues(ps);

        }



        /// <summary>
        /// When the first value is an NDOParameter, all of them must be, since ToArray throws
        /// InvalidCastException on any element that is not.
        /// </summary>
        private void PrepareSPCommand(object[] ps)
        {
            if (ps == null || ps.Length == 0)
            {
                PrepareCommand();
                return;
            }

            if (ps[0] is NDOParameter)
            {
                ConvertNDOParameters((NDOParameter[])new ArrayList(ps).ToArray(typeof(NDOParameter)));
                PrepareCommand();
                return;
            }

            ArgumentValidation.CheckForEmptyString(cmd.CommandText, "CommandText");
            // Removes parameters left on the command, such as those a reader run keeps, before the
            // new list is built.
            cmd.Parameters.Clear();
            cmd.Connection = conn;
            cmd.CommandTimeout = Db.CommandTimeout;

            if (autoTrans)
                Db.BeginTransaction();
            else
                Db.Open();
        
            // The command joins any transaction Db holds, whether it was begun just above or
            // earlier by the caller.
            if (Db.Transaction != null)
                cmd.Transaction = Db.Transaction;


            PrepareSPParameter(ps);


            if (isPrepare)
                cmd.Prepare();
        }

        /// <summary>
        /// Follows PrepareSPCommand's three paths but returns an adapter whose SelectCommand is the
        /// prepared command. Null means the driver created no adapter, and every caller treats that
        /// as nothing to fill.
        /// </summary>
        private IDbDataAdapter PrepareSPAdapter(object[] ps)
        {
            if (ps == null || ps.Length == 0)
                return PrepareAdapter();

            if (ps[0] is NDOParameter)
            {
                ConvertNDOParameters((NDOParameter[])new ArrayList(ps).ToArray(typeof(NDOParameter)));
                return PrepareAdapter();
            }

            IDbDataAdapter adp = null;

            try
            {
                // The adapter is created first, so a driver without an adapter returns before any
                // connection is opened or transaction begun.
                adp = Db.Driver.CreateDataAdapter();

                if (adp == null)
                    return null;

                PrepareSPCommand(ps);

                if (cmd == null)
                    return null;

                adp.SelectCommand = cmd;

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return adp;
        }

        /// <summary>
        /// Captures Output, InputOutput and ReturnValue parameters under their reported names; two
        /// non-input parameters with the same name make Add throw ArgumentException. Because it
        /// reads cmd.Parameters, each caller runs it before the parameters are cleared.
        /// </summary>
        protected override void PostExecuted()
        {
            outParameters.Clear();

            foreach (IDbDataParameter parameter in cmd.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Input)
                    outParameters.Add(
                        parameter.ParameterName,
                        parameter.Value );
            }
        }

        #endregion

        public IProcedure MakeInParam(string parameterName, DbType dbType, int size, object value)
        {
            return MakeParam(new NDOParameter(parameterName, value, dbType, size, ParameterDirection.Input));
        }

        /// <summary>
        /// Stores the bare value without type or size, and a later call with the same name
        /// overwrites it. CommandText is validated here too, so the procedure name is set before
        /// parameters are added.
        /// </summary>
        public IProcedure MakeInParam(string parameterName, object value)
        {
            ArgumentValidation.CheckForEmptyString(parameterName, "parameterName");
            ArgumentValidation.CheckForEmptyString(CommandText, "CommandText");

            parameters[parameterName] = value;

            return this;
        }

        /// <summary>
        /// Keyed by ParameterName, so a second parameter with the same name replaces the first.
        /// Returning this allows chained calls.
        /// </summary>
        public IProcedure MakeParam(NDOParameter parameter)
        {
            ArgumentValidation.CheckForNullReference(parameter, "paramter");
            ArgumentValidation.CheckForEmptyString(parameter.ParameterName, "parameterName");
            ArgumentValidation.CheckForEmptyString(CommandText, "CommandText");

            parameters[parameter.ParameterName] = parameter;

            return this;
        }

        public IProcedure MakeOutParam(string parameterName, DbType dbType, int size)
        {
            ArgumentValidation.CheckForEmptyString(parameterName, "parameterName");
            ArgumentValidation.CheckForEmptyString(CommandText, "CommandText");

            // Add the parameter to the Parameters collection
            Parameters[parameterName] = new NDOParameter(parameterName, dbType, size, ParameterDirection.Output);

            return this;
        }

        public object this[string parameterName]
        {
            get { return GetOutValue(parameterName); }
        }

        /// <summary>
        /// Going through OutParams first refreshes values after a reader run. With named prefixes
        /// on, the name is formatted before lookup, so a bare name can match a key carrying the
        /// driver's prefix. Lookup is case-sensitive, as outParameters is a default
        /// HybridDictionary.
        /// </summary>
        public object GetOutValue(string paramterName)
        {
            if (OutParams.Count >= 1)
            {
                if (Db.Driver.UseNamedPrefixInParameter)
                    paramterName = Db.Driver.FormatParameter(paramterName);

                if (outParameters.Contains(paramterName))
                    return outParameters[paramterName];
            }

            return null;
        }

        /// <summary>
        /// A missing output, null and DBNull all give false. A string other than true or false, in
        /// any casing, makes Convert.ToBoolean throw FormatException.
        /// </summary>
        public bool GetBoolean(string name)
        {
            object val = GetOutValue(name);

            return (val != null && val != DBNull.Value) && Convert.ToBoolean(val);
        }

        /// <summary>
        /// The numeric getters return 0 for a missing, null or DBNull output, so a caller cannot
        /// tell these from a real zero. An out-of-range value, for example 300 here, makes Convert
        /// throw OverflowException.
        /// </summary>
        public byte GetByte(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToByte(val);

            return 0;
        }

        /// <summary>
        /// Returns the value only if it already is a byte array; any other type gives null rather
        /// than a conversion.
        /// </summary>
        public byte[] GetBytes(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return val as byte[];

            return null;
        }

        public char GetChar(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToChar(val);

            return (char)0;
        }

        public DateTime GetDateTime(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToDateTime(val);

            return DateTime.MinValue;
        }

        public decimal GetDecimal(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToDecimal(val);

            return 0;
        }

        public double GetDouble(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToDouble(val);

            return 0;
        }

        public float GetFloat(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToSingle(val);

            return 0;
        }

        /// <summary>
        /// Parses the value's string form, so both a Guid and a string the Guid constructor accepts
        /// work; Guid.Empty means no value.
        /// </summary>
        public Guid GetGuid(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return new Guid(val.ToString());

            return Guid.Empty;
        }

        public short GetInt16(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToInt16(val);

            return 0;
        }

        public int GetInt32(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToInt32(val);

            return 0;
        }

        public long GetInt64(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToInt64(val);

            return 0;
        }

        /// <summary>
        /// DBNull is mapped to null here rather than passed to Convert.ToString, which would turn
        /// it into an empty string.
        /// </summary>
        public string GetString(string name)
        {
            object val = GetOutValue(name);

            if (val != null && val != DBNull.Value)
                return Convert.ToString(val);

            return null;
        }


        #region overrides

        /// <summary>
        /// Returns ExecuteNonQuery's count, or -1 when no command exists. The connection closes
        /// before PostExecuted, but output values stay on the parameter objects and can still be
        /// collected.
        /// </summary>
        public int Update(params object[] ps)
        {
            int retVal = -1;
            try
            {
                PrepareSPCommand(ps);

                if (cmd == null)
                    return retVal;

                retVal = cmd.ExecuteNonQuery();

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception ex)
            {
                if (Db.AutoClose)
                    Db.Close();

                throw ex;
            }
            finally
            {
                // Clearing after PostExecuted also stops OutParams from re-reading the command, so
                // it returns the values captured by this run.
                cmd.Parameters.Clear();
            }

            return retVal;
        }


        /// <summary>
        /// ExecuteNonQuery returns -1 when a command reports no affected rows, so such a procedure
        /// gives false even when it succeeds.
        /// </summary>
        public bool NonQueryBool(params object[] ps)
        {
            return Update(ps) > 0;
        }

        /// <summary>
        /// The caller owns the returned reader and must close it; null means no command was
        /// prepared.
        /// </summary>
        public IDataReader GetReader(params object[] ps)
        {

            IDataReader dr = null;
            try
            {
                PrepareSPCommand(ps);

                if (cmd == null)
                    return null;

                // With AutoClose, the reader owns the connection and closes it when the reader is
                // closed. For that reason Db.Close is not called on this path. An open
                // transaction keeps the connection.
                if (Db.AutoClose && Db.Transaction == null)
                    dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                else
                    dr = cmd.ExecuteReader();

                PostExecuted();
            }
            catch (Exception ex)
            {
                if (Db.AutoClose)
                    Db.Close();

                throw ex;
            }
            // The parameters stay on the command while the reader is open, since the provider
            // writes the output values into them when it closes; the next run clears them.
            return dr;

        }

        /// <summary>
        /// ExecuteScalar gives the first column of the first row, or null when the procedure
        /// returns no rows.
        /// </summary>
        public object GetScalar(params object[] ps)
        {
            object obj = null;
            try
            {
                PrepareSPCommand(ps);

                if (cmd == null)
                    return null;

                obj = cmd.ExecuteScalar();

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception ex)
            {
                if (Db.AutoClose)
                    Db.Close();

                throw ex;
            }
            finally
            {
                cmd.Parameters.Clear();
            }


            return obj;
        }

        /// <summary>
        /// Fill(DataSet) belongs to the IDataAdapter interface, so no unwrapping is needed here,
        /// unlike the other fills. Each result set becomes its own table.
        /// </summary>
        public DataSet GetDataSet(params object[] ps)
        {

            DataSet ds = null;
            IDbDataAdapter adp = null;
            try
            {
                adp = PrepareSPAdapter(ps) ;

                if (adp == null)
                    return null;

                ds = new DataSet();
                adp.Fill(ds);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();

            }
            catch (Exception ex)
            {
                if (Db.AutoClose)
                    Db.Close();

                throw ex;
            }
            finally
            {
                adp = null;
                cmd.Parameters.Clear();
            }
            return ds;
        
        }

        /// <summary>
        /// startRecord is zero-based and length is the maximum number of rows. For example, 20 and
        /// 10 load rows 21 to 30. The Jet adapter is unwrapped; any other adapter must derive from
        /// DbDataAdapter, or the cast throws InvalidCastException.
        /// </summary>
        public DataSet GetDataSet(string tableName, int startRecord, int length, params object[] ps)
        {

            DataSet ds = null;
            IDbDataAdapter adp = null;

            try
            {
                adp = PrepareSPAdapter(ps) ;

                if (adp == null)
                    return null;

                ds = new DataSet(tableName);
                ToDbDataAdapter(adp).Fill(ds, startRecord, length, tableName);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception ex)
            {
                if (Db.AutoClose)
                    Db.Close();

                throw ex;
            }
            finally
            {
                adp = null;
                cmd.Parameters.Clear();
            }
            return ds;
        }

        /// <summary>
        /// Fill(DataTable) exists only on DbDataAdapter, hence the unwrap; only the first result
        /// set is loaded.
        /// </summary>
        public DataTable GetDataTable(params object[] ps)
        {
            DataTable dt = null;
            IDbDataAdapter adp = null;
            try
            {
                adp = PrepareSPAdapter(ps) ;

                if (adp == null)
                    return null;

                dt = new DataTable();
                ToDbDataAdapter(adp).Fill(dt);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();

            }
            catch (Exception ex)
            {
                if (Db.AutoClose)
                    Db.Close();

                throw ex;
            }
            finally
            {
                adp = null;
                cmd.Parameters.Clear();
            }
            return dt;
        }

        /// <summary>
        /// Null comes back when nothing was prepared; otherwise the table's DefaultView, unfiltered
        /// and unsorted.
        /// </summary>
        public DataView GetDataView(params object[] ps)
        {

            DataTable dt = GetDataTable( ps);

            if (dt != null)
                return dt.DefaultView;

            return null;
        }

        /// <summary>
        /// Loads the whole result and returns only the first row, still attached to its table; null
        /// means no rows or nothing prepared.
        /// </summary>
        public DataRow GetDataRow(params object[] ps)
        {
            DataTable dt = GetDataTable(ps);

            if (dt != null && dt.Rows.Count >= 1)
                return dt.Rows[0];

            return null;
        }

        /// <summary>
        /// Assigning CommandText changes it for this instance, so later calls without a commandText
        /// reuse this procedure name.
        /// </summary>
        public void FillDataSet(string commandText, DataSet ds, string tableName, params object[] ps)
        {
            CommandText = commandText;
            FillDataSet(ds, tableName, ps);
        }

        /// <summary>
        /// Nothing runs unless ds already has a table named tableName. A null DataSet or a missing
        /// table returns silently, so the target table must be added beforehand.
        /// </summary>
        public void FillDataSet(DataSet ds, string tableName, params object[] ps)
        {

            if (ds == null || ds.Tables[tableName] == null)
                return;

            IDbDataAdapter adp = null;

            try
            {
                adp = PrepareSPAdapter(ps);

                if (adp == null)
                    return;

                ToDbDataAdapter(adp).Fill(ds, tableName);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception ex)
            {
                if (Db.AutoClose)
                    Db.Close();

                throw ex;
            }
            finally
            {
                adp = null;
                cmd.Parameters.Clear();
            }
        }

        /// <summary>
        /// Same precondition as above; startRecord is zero-based and length caps the rows, as in
        /// the paged GetDataSet.
        /// </summary>
        public void FillDataSet(DataSet ds, string tableName, int startRecord, int length, params object[] ps)
        {

            if (ds == null || ds.Tables[tableName] == null)
                return;

            IDbDataAdapter adp = null;

            try
            {
                adp = PrepareSPAdapter(ps);

                if (adp == null)
                    return;

                ToDbDataAdapter(adp).Fill(ds, startRecord, length, tableName);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception ex)
            {
                if (Db.AutoClose)
                    Db.Close();

                throw ex;
            }
            finally
            {
                adp = null;
                cmd.Parameters.Clear();
            }
        }

        public void FillDataSet(string commandText, DataSet ds, string tableName, int startRecord, int length, params object[] ps)
        {

            CommandText = commandText;
            FillDataSet(ds, tableName, startRecord, length, ps);
        }

        public void FillDataTable(string commandText, DataTable tb, params object[] ps)
        {
            CommandText = commandText;

            FillDataTable(tb, ps);
        }

        /// <summary>
        /// A null table returns without executing; otherwise only the first result set goes into
        /// tb.
        /// </summary>
        public void FillDataTable(DataTable tb, params object[] ps)
        {
            if (tb == null)
                return;

            IDbDataAdapter adp = null;
            try
            {
                adp = PrepareSPAdapter(ps);

                if (adp == null)
                    return;

                ToDbDataAdapter(adp).Fill(tb);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception ex)
            {
                if (Db.AutoClose)
                    Db.Close();

                throw ex;
            }
            finally
            {
                adp = null;
                cmd.Parameters.Clear();
            }
        }
        #region IList

        /// <summary>
        /// FillObjectSet closes the reader it reads; the connection goes with it only under AutoClose.
        /// </summary>
        public IList ForList(Type entityType, params object[] ps)
        {
            // Once FillObjectSet has closed the reader, OutParams can return the procedure's
            // output values.
            IDataReader rs = GetReader(ps);
            IList list = new ArrayList();

            DataHelper.FillObjectSet(list, entityType, ref rs , true);
             
            return list;
        }

        public IList ForList(Type entityType, string commandText, params object[] ps)
        {
            CommandText = commandText;
            IDataReader rs = GetReader(ps);
            IList list = new ArrayList();

            DataHelper.FillObjectSet(list, entityType, ref rs, true);
            return list;
        }

        /// <summary>
        /// The procedure itself runs unchanged; startRecord and length are passed only to
        /// FillObjectSet.
        /// </summary>
        public IList ForList(Type entityType, int startRecord, int length, params object[] ps)
        {
            IDataReader rs = GetReader(ps);
            IList list = new ArrayList();
            DataHelper.FillObjectSet(list, entityType, ref rs, startRecord, length, true);
            return list;
        }

        public IList ForList(Type entityType, string commandText, int startRecord, int length, params object[] ps)
        {
            CommandText = commandText;
            IDataReader rs = GetReader(ps);
            IList list = new ArrayList();
            DataHelper.FillObjectSet(list, entityType, ref rs, startRecord, length, true);
            return list;
        }

        public void FillList(IList list, Type entityType, params object[] ps)
        {
            IDataReader rs = GetReader(ps);
            DataHelper.FillObjectSet(list, entityType, ref rs, true);
        }

        public void FillList(IList list, Type entityType, string commandText, params object[] ps)
        {

            CommandText = commandText;
            IDataReader rs = GetReader(ps);
            DataHelper.FillObjectSet(list, entityType, ref rs, true);
        }

        public void FillList(IList list, Type entityType, int startRecord, int length, params object[] ps)
        {

            IDataReader rs = GetReader(ps);
            DataHelper.FillObjectSet(list, entityType, ref rs, startRecord, length, true);

        }

        public void FillList(IList list, Type entityType, string commandText, int startRecord, int length, params object[] ps)
        {
            CommandText = commandText;
            IDataReader rs = GetReader(ps);
            DataHelper.FillObjectSet(list, entityType, ref rs, startRecord, length, true);
        }

        #endregion

        #region Object Methods

        /// <summary>
        /// entityType is checked before GetReader, so a null type fails without running the
        /// procedure.
        /// </summary>
        public object ForEntity(Type entityType, params object[] ps)
        {
            ArgumentValidation.CheckForNullReference(entityType, "entityType");

            return DataHelper.PopulateObjectByManaged(GetReader(ps), entityType ,true, true);
        }
        /// <summary>
        /// The check precedes the CommandText assignment, so a null type also leaves the current
        /// procedure name in place.
        /// </summary>
        public object ForEntity(Type entityType, string commandText, params object[] ps)
        {

            ArgumentValidation.CheckForNullReference(entityType, "entityType");
            CommandText = commandText;

            return DataHelper.PopulateObjectByManaged(GetReader(ps),entityType,true, true);
        }
        #endregion

        #endregion


    }
}
