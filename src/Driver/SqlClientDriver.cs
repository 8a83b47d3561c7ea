/*
 * Supplies SQL Server's System.Data.SqlClient objects (connections, commands, adapters,
 * parameters) and reads table, view and stored-procedure metadata from the server catalog. Table
 * and view lookups check the DbSchema cache first. On a miss they register a new schema object,
 * fill it from query results, and remove it from the cache if anything throws. Errors are logged,
 * not rethrown. A table load sends three queries as one batch and reads columns, primary-key
 * columns and referencing foreign keys from the three result tables, in that order. The dialect is
 * always MsSql2000Dialect.
 */
using System;
using System.Data;
using NDO.Common.Log;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Specialized;

namespace NDO.Driver
{
	public class SqlClientDriver : DBDriver
	{
		/// <summary>
		/// Shared by every catch block in this class, each of which logs the exception and carries
		/// on instead of rethrowing.
		/// </summary>
		private static ILog log = LogManager.GetLogger(typeof(SqlClientDriver));
		#region SQL
		/// <summary>
		/// Returns a single Name column per base table; GetTableList reads it by ordinal 0.
		/// </summary>
		private const string SqlForAllTables = "select a.TABLE_NAME AS [Name] from INFORMATION_SCHEMA.TABLES a where a.table_name !='dtproperties' and a.table_type='BASE TABLE'";
		/// <summary>
		/// Same shape for views, read by ordinal 0 in GetViewList.
		/// </summary>
		private const string SqlForAllViews = "select TABLE_NAME AS [Name] from INFORMATION_SCHEMA.TABLES where table_name not in('syssegments','sysconstraints') and table_type='VIEW'";
		/// <summary>
		/// Each procedure once, with or without parameters.
		/// </summary>
		private const string SqlForAllProcedures="select b.SPECIFIC_NAME as SpName from INFORMATION_SCHEMA.ROUTINES b where "
												+"b.SPECIFIC_NAME not like 'dt_%' and b.ROUTINE_TYPE ='PROCEDURE' order by b.SPECIFIC_NAME";
		private const string SqlForPKs = "SELECT a.TABLE_NAME,b.COLUMN_NAME,a.CONSTRAINT_TYPE FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS a INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE b "+
										"ON a.CONSTRAINT_NAME = b.CONSTRAINT_NAME";
		private const string SqlForFKs = @"SELECT 
									FK_TABLE_NAME = a.TABLE_NAME,
									FK_COLUMN_NAME = b.COLUMN_NAME,
									PK_TABLE_NAME = d.TABLE_NAME,
									PK_COLUMN_NAME = e.COLUMN_NAME
								FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS a 
								INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE b 
								ON a.CONSTRAINT_NAME = b.CONSTRAINT_NAME 
								INNER JOIN INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS c 
								ON a.CONSTRAINT_NAME = c.CONSTRAINT_NAME and a.CONSTRAINT_TYPE = 'FOREIGN KEY'
								INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS D
								ON D.CONSTRAINT_NAME = C.UNIQUE_CONSTRAINT_NAME
								INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE E
								ON E.CONSTRAINT_NAME = C.UNIQUE_CONSTRAINT_NAME 
								WHERE d.TABLE_NAME=@tbName";
		private const string SqlForIndex = "SELECT KCU.TABLE_NAME as TableName, KCU.COLUMN_NAME as ColumnName FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE KCU "+
											" JOIN  INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC "+
											" ON KCU.CONSTRAINT_NAME=TC.CONSTRAINT_NAME WHERE KCU.TABLE_NAME=@tbName AND TC.CONSTRAINT_TYPE ='PRIMARY KEY'";
		/// <summary>
		/// Column metadata for a dbo-owned user or system table, read from the sys* catalog tables.
		/// Flags come back as the strings 'true' or 'false' because LoadBaseColumn and LoadColumn
		/// read them with bool.Parse. Length takes prec for character types, xprec for sql_variant,
		/// image, text and ntext, and the stored byte length otherwise.
		/// </summary>
		private const string SqlForColumnInfoList =  @"SELECT
												[Order]              = clmns.[colorder],
												[Name]               = clmns.[name],
												[ColumnType]         = usrt.[name],
												[SystemType]         = ISNULL(baset.[name], N''),
												[Length]             = CAST(CASE WHEN baset.[name] IN (N'char', N'varchar',N'nchar', N'nvarchar') THEN clmns.prec WHEN baset.[name] IN (N'sql_variant',N'image',N'text',N'ntext') THEN clmns.xprec ELSE clmns.length END AS INT),
												[Precision]          = CAST(clmns.[xprec] AS INT),
												[Scale]              = CAST(clmns.[xscale] AS INT),
												[IsNullable]         = CASE CAST(clmns.[isnullable] AS BIT) WHEN 1 THEN 'true' ELSE 'false' END,
												[IsComputed]         = CASE CAST(COLUMNPROPERTY(clmns.[id], clmns.[name], N'IsComputed') AS BIT) WHEN 1 THEN  'true' ELSE 'false' END,
												[IsIdentity]         = CASE CAST(COLUMNPROPERTY(clmns.[id], clmns.[name], N'IsIdentity') AS BIT) WHEN 1 THEN  'true' ELSE 'false' END,
												[IdentitySeed]       = CAST(CASE COLUMNPROPERTY(clmns.[id], clmns.[name], N'IsIdentity') WHEN 1 THEN IDENT_SEED(QUOTENAME(stbl.[name]) + '.' + QUOTENAME(tbl.[name])) ELSE 0 END AS NVARCHAR(40)),
												[IdentityIncrement]  = CAST(CASE COLUMNPROPERTY(clmns.[id], clmns.[name], N'IsIdentity') WHEN 1 THEN IDENT_INCR(QUOTENAME(stbl.[name]) + '.' + QUOTENAME(tbl.[name])) ELSE 0 END AS NVARCHAR(40)),
												[DefaultValue]       = ISNULL(defaults.[text],N''),
												[Comment]		     = ISNULL(prop.[value],'') 
											FROM
													dbo.sysobjects AS tbl
													INNER JOIN dbo.sysusers AS stbl ON stbl.[uid] = tbl.[uid]
													INNER JOIN dbo.syscolumns AS clmns ON clmns.[id]=tbl.[id]
													LEFT OUTER JOIN dbo.systypes AS usrt ON usrt.[xusertype] = clmns.[xusertype]
													LEFT OUTER JOIN dbo.sysusers AS sclmns ON sclmns.[uid] = usrt.[uid]
													LEFT OUTER JOIN dbo.systypes AS baset ON baset.xusertype = clmns.[xtype] and baset.[xusertype] = baset.[xtype]
													LEFT OUTER JOIN dbo.syscomments AS defaults ON defaults.[id] = clmns.[cdefault]
												LEFT JOIN sysproperties AS prop on clmns.id=prop.id and clmns.colid=prop.smallid 
												WHERE
													((tbl.[type] = 'U' OR tbl.[type] = 'S')) 
													AND (stbl.[name] = N'dbo' 
													AND tbl.[name] = @tbName)
												ORDER BY
													CAST(clmns.[colorder] AS INT) ASC";
		/// <summary>
		/// Lacks the SystemType, IsComputed and IsIdentity columns of the table query, so its rows
		/// go through LoadBaseColumn only. The xtype filter also lets a user table's name match.
		/// </summary>
		private const string SqlForViewColumnInfoList = 
			@"SELECT
	                        [Order]=a.colorder,
	                        Name=a.name,
	                        ColumnType=b.name,
	                        Length=a.length,
	                        [Precision]=COLUMNPROPERTY(a.id,a.name,'PRECISION'),
	                        Scale=isnull(COLUMNPROPERTY(a.id,a.name,'Scale'),0),
	                        [IsNullable]=case when a.isnullable=1 then 'true'else 'false' end,
	                        DefaultValue=isnull(e.text,''),
	                        Comment=isnull(g.[value],'') 
                        FROM 
	                        syscolumns a 
	                        left join systypes b on a.xusertype=b.xusertype 
	                        inner join sysobjects d on a.id=d.id  and (d.xtype='U' or d.xtype='V') and  d.name<>'dtproperties' 
	                        left join syscomments e on a.cdefault=e.id 
	                        left join sysproperties g on a.id=g.id and a.colid=g.smallid 
                        where d.name=@vwName
                        order by a.id,a.colorder";
		const string TABLE_SQL = "SELECT     TABLE_CATALOG AS [Database], TABLE_SCHEMA AS Owner, TABLE_NAME AS Name, TABLE_TYPE "
			+ "FROM         INFORMATION_SCHEMA.TABLES "
			+ "WHERE     (TABLE_TYPE = 'BASE TABLE') AND (TABLE_NAME <> N'sysdiagrams') ";
		const string GET_TABLE_SQL = "SELECT KCU.TABLE_NAME as TableName FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE KCU "
			+ " JOIN  INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC "
			+ " ON KCU.CONSTRAINT_NAME=TC.CONSTRAINT_NAME WHERE KCU.COLUMN_NAME=@columnName AND TC.CONSTRAINT_TYPE='PRIMARY KEY' ";
		#endregion
		/// <summary>
		/// Consulted after every column load through CheckColumn.
		/// </summary>
		private Dialect dialect = new MsSql2000Dialect();
		public override Dialect Dialect
		{
			// Assignments are ignored, so the dialect can't be replaced.
			set{}
			get{return this.dialect;}
		}
		
		public override string GetNamedParameter(string parameterName)
		{
			//Can it find a parameter that already starts with the prefix?
			if(!parameterName.StartsWith("@"))
			{
				return "@" + parameterName;
			}
			else
			{
				return parameterName;
			}
		}

		public override string NamedPrefix
		{
			get
			{
				return "@";
			}
		}
		public override IDbDataAdapter CreateDataAdapter()
		{
			return new SqlDataAdapter();
		}

		public override IDbConnection CreateConnection()
		{
			// Builds a new, unopened connection on every call; disposing it is left to the caller.
			return new SqlConnection(this.connectionString);
		}

		public override IDbCommand CreateCommand()
		{
			return new SqlCommand();
		}

		public override IDbDataParameter CreateParameter()
		{
			return new SqlParameter();
		}
		
		/// <summary>
		/// <see cref="IDriver.DeriveParameters" />
		/// </summary>
		public override void DeriveParameters(IDbCommand cmd)
		{
			// The "as" cast yields null for any command that is not a SqlCommand, and that null is
			// passed straight to SqlCommandBuilder.
			SqlCommandBuilder.DeriveParameters (cmd as SqlCommand);
		}
		/// <summary>
		/// Chosen by overload resolution when the argument's static type is SqlCommand.
		/// </summary>
		public void DeriveParameters(SqlCommand cmd)
		{
			SqlCommandBuilder.DeriveParameters (cmd);
		}
		
		
		/// <summary>
		/// Order is unboxed straight to short, which matches the smallint colorder column; any
		/// other boxed type would throw InvalidCastException. Length, Precision and Scale go
		/// through ToString and int.Parse, so any numeric type works. Null values become 0, false
		/// or "". CheckColumn runs last so the dialect sees a fully filled column.
		/// </summary>
		private void LoadBaseColumn(DataRow row, BaseColumnSchema col)
		{
			col.ColumnType = (string)row["ColumnType"];
			col.Order = (short)row["Order"];
			col.Length = row.IsNull("Length") ? 0 : int.Parse(row["Length"].ToString());
			col.IsNullable = row.IsNull("IsNullable") ? false : bool.Parse ((string)row["IsNullable"]);
			col.Comment = row.IsNull("Comment") ? "" : (string)row["Comment"];
			col.Precision = row.IsNull("Precision") ? 0 : int.Parse(row["Precision"].ToString());
			col.Scale = row.IsNull("Scale") ? 0 : int.Parse(row["Scale"].ToString());			
			this.dialect.CheckColumn(col);
		}
		/// <summary>
		/// Needs the table query's extra columns. SystemType and DefaultValue are never null there
		/// because the query wraps them in ISNULL.
		/// </summary>
		private void LoadColumn(DataRow row, ColumnSchema col)
		{
			this.LoadBaseColumn(row,col);
			col.SystemType = (string)row["SystemType"];
			col.IsComputeColumn = bool.Parse((string)row["IsComputed"]);
			col.IsIndentity = bool.Parse((string)row["IsIdentity"]);
			col.DefaultValue = row.IsNull("DefaultValue") ? "" : (string)row["DefaultValue"];
		}
		
		/// <summary>
		/// On failure the partly filled schema is still returned, but it is no longer cached.
		/// </summary>
		public override TableSchema GetTableSchema(string tableName)
		{
			if(this.DbSchema.Tables[tableName] != null)
			{
				return this.DbSchema.Tables[tableName];
			}
			StringBuilder sb = new StringBuilder();
			TableSchema tbSchema = new TableSchema();
			
			tbSchema.Name = tableName;
			// Registered in the cache before any query runs; a failed load below takes it out
			// again, so a later call gathers it anew.
			this.DbSchema.Tables.Add(tbSchema);
					// The three statements share the one @tbName parameter and come back as
					// ds.Tables[0], [1] and [2], in the order they are joined here.
					string strSqlAll = SqlForColumnInfoList + ";" +
						SqlForIndex + ";" + SqlForFKs;
					#region gather tableschema
					try
					{
						INDOManager nm = NDOManager.GetInstance(this);	
						DataSet ds = nm.CreateStatement(strSqlAll).MakeInParam("tbName",tableName).GetDataSet();						
							ColumnSchema colSchema;
							foreach(DataRow dr in ds.Tables[0].Rows)
							{
								colSchema = new ColumnSchema();
								colSchema.Name = (string)dr["Name"];
								// The column is added before LoadColumn runs, so a parse error
								// leaves a half-loaded column in the returned schema.
								tbSchema.Columns.Add(colSchema);
								this.LoadColumn(dr,colSchema);
								// For columns A and B, the builder holds Quote(A), comma, newline,
								// tab, then Quote(B) with the same separator after it.
								sb.Append(this.Quote(colSchema.Name)).Append(",").Append(Environment.NewLine).Append("\t");
							}
							// Each column adds a quoted name, a comma, Environment.NewLine and a
							// tab, so this strips the trailing separator. With no columns the
							// builder is empty and Remove throws, which the catch below logs.
							sb.Remove(sb.Length-ColumnSeparator.Length,ColumnSeparator.Length);
							tbSchema.strColumns = sb.ToString();
							ColumnSchema cs;
							foreach(DataRow dr in ds.Tables[1].Rows)
							{
								// Each key column must already have been loaded from the first
								// result table, because it is found by name.
								cs = tbSchema.Columns[(string)dr["ColumnName"]];
								cs.IsPK = true;
								tbSchema.key.Columns.Add(cs);
							}
							RelationSchema rs;
							foreach(DataRow dr in ds.Tables[2].Rows)
							{
								rs = new RelationSchema();
								// The FK query filters on the referenced table, so this table is
								// always the primary-key side. The "as string" reads turn DBNull
								// into null.
								rs.PrimaryKeyTable = tbSchema.Name;
								rs.PrimaryKeyColumn = dr["PK_COLUMN_NAME"] as string;
								rs.ForeignKeyTable = (string)dr["FK_TABLE_NAME"];
								rs.ForeignKeyColumn = dr["FK_COLUMN_NAME"] as string;
								tbSchema.Relations.Add(rs);
							}
							ds.Dispose();
							ds = null;
					}
					#endregion
					catch(Exception e)
					{
						// Removing the entry lets a later call query again instead of reusing a
						// broken schema.
						this.DbSchema.Tables.Remove(tableName);
						log.Error(e.Message,e);
					}
			return tbSchema;
		}
		public override ViewSchema GetViewSchema (string vwName)
		{
			if(this.DbSchema.Views[vwName] != null)
			{
				return this.DbSchema.Views[vwName];
			}
			ViewSchema vwSchema = new ViewSchema();
			vwSchema.Name = vwName;
			// As with tables, the view is cached before it is loaded and taken out again when the
			// load fails.
			this.DbSchema.Views.Add(vwName,vwSchema);
			StringBuilder sb = new StringBuilder();
			#region gather tableschema
				try
				{
					// The DataTable is disposed once the loop ends; by then the builder already
					// holds every name.
					using(DataTable dt = NDOManager.GetInstance(this).CreateStatement(SqlForViewColumnInfoList).MakeInParam("vwName",vwName).GetDataTable())
					{
						ViewColumnSchema colSchema;
						foreach(DataRow dr in dt.Rows)
						{
							colSchema = new ViewColumnSchema();
							colSchema.Name = (string)dr["Name"];
							vwSchema.Columns.Add(colSchema);
							// Only the base fields are loaded, since the view query lacks the
							// table-only columns.
							this.LoadBaseColumn(dr,colSchema);
							sb.Append(this.Quote(colSchema.Name)).Append(",").Append(Environment.NewLine).Append("\t");
						}
					}
					// Strips the trailing separator, as for tables; a view with no columns throws
					// here and is only logged.
					sb.Remove(sb.Length-ColumnSeparator.Length,ColumnSeparator.Length);
					vwSchema.strColumns = sb.ToString();
				}
				catch(Exception ex)
				{
					this.DbSchema.Views.Remove(vwName);
					log.Error(ex.Message,ex);

				}
			#endregion

			return vwSchema;
		}
		/// <summary>
		/// If the reader fails partway, the names read so far are returned; if the query fails at
		/// once, the list is empty.
		/// </summary>
		internal override StringCollection GetTableList(INDOManager nm)
		{
			StringCollection tableList = new StringCollection();            
			try
			{
				using( IDataReader dr = nm.CreateStatement(SqlForAllTables).GetReader())
				{
					while(dr.Read())
					{
						tableList.Add(dr.GetString(0));
					}
				}
				
			}
			catch(Exception ex)
			{
				log.Error(ex.Message,ex);
			}
			return tableList;
		}
		/// <summary>
		/// Returns the list held by DbSchema rather than querying the server.
		/// </summary>
		public override StringCollection GetTableList()
		{
            return this.DbSchema.TableList;
		}

        /// <summary>
        /// Like GetTableList(nm): errors are logged and a partial or empty list is returned.
        /// </summary>
        internal override StringCollection GetViewList(INDOManager nm)
		{
			StringCollection viewList = new StringCollection();
			try
			{
				using(IDataReader dr = nm.CreateStatement(SqlForAllViews).GetReader())
				{
					while(dr.Read())
					{
						viewList.Add(dr.GetString(0));
					}
				}
			}
			catch(Exception ex)
			{
				log.Error(ex.Message,ex);
			}
			return viewList;
		}
		/// <summary>
		/// Returns the list held by DbSchema without querying.
		/// </summary>
		public override StringCollection GetViewList()
		{
            return this.DbSchema.ViewList;
		}

		/// <summary>
		/// Not cached: every call queries again through a fresh manager instance. Results come back
		/// sorted by name, without dt_ procedures.
		/// </summary>
		public override StringCollection GetSPList()
		{
			StringCollection spList = new StringCollection();
			try
			{
					INDOManager nm = NDOManager.GetInstance(this);
					using(IDataReader dr = nm.CreateStatement(SqlForAllProcedures).GetReader())
					{
						while(dr.Read())
						{
							spList.Add(dr.GetString(0));
						}
					}
			}
			catch(Exception ex)
			{
				log.Error(ex.Message,ex);
			}
			return spList;
		}
	}
}
