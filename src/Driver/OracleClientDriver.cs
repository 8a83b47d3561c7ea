using System;
using System.Data;
using System.Text;
using System.Data.OleDb;
using System.Collections.Specialized;

using System.Data.OracleClient;

using NDO.Common.Log;

namespace NDO.Driver
{
	/// <summary>
	/// Oracle的Driver
	/// </summary>
	public class OracleClientDriver : DBDriver
	{
		private static ILog log = LogManager.GetLogger(typeof(OracleClientDriver));
		private Dialect dialect=new OracleDialect();

		/// <summary>
		/// 返回SQL方言类
		/// </summary>
		public override Dialect Dialect
		{
			get
			{
				return this.dialect;
			}
			// The setter ignores assignments; the dialect is always OracleDialect.
			set{}
		}

		/// <summary>
		/// 取数据库表的结构SQL语句，(Column)
		/// </summary>
		private const string SqlForColumnInfoList="Select T.COLUMN_NAME Name,"+
			"T.DATA_TYPE ColumnType,"+
			"t.DATA_LENGTH Length,"+
			"t.DATA_PRECISION Precision,"+
			"t.DATA_SCALE Scale,"+
			"t.NULLABLE IsNullable,"+
			"t.COLUMN_ID \"Order\","+
			"t.DATA_DEFAULT     DefaultValue,"+
			"TC.comments \"Comment\" "+
			"From User_Tab_Columns T "+
			"Left Join User_Col_Comments tc "+
			"On T.TABLE_NAME = TC.table_name "+
			"And T.COLUMN_NAME = TC.column_name "+
			"Where T.TABLE_NAME=:tbName "+
			"Order By t.COLUMN_ID";		

		/// <summary>
		/// 取数据库表的结构SQL语句，(PK)
		/// </summary>
		private const string SqlForIndex="Select t.column_name ColumnName "+
			"From User_Cons_Columns t Inner Join User_Constraints uc On uc.constraint_name = t.constraint_name "+
			"Where uc.constraint_type = 'P' And  t.table_name = :tbName";
		

		/// <summary>
		/// 获得外键的SQL: the foreign keys of other tables that refer to this one.
		/// </summary>
		private const string SqlForFKs=	"Select fc.TABLE_NAME FkTableName,fc.COLUMN_NAME FkColumnName,pc.COLUMN_NAME PkColumnName "+
			"From User_Constraints f "+
			"Inner Join User_Constraints p On p.CONSTRAINT_NAME = f.R_CONSTRAINT_NAME "+
			"Inner Join User_Cons_Columns fc On fc.CONSTRAINT_NAME = f.CONSTRAINT_NAME "+
			"Inner Join User_Cons_Columns pc On pc.CONSTRAINT_NAME = p.CONSTRAINT_NAME And pc.POSITION = fc.POSITION "+
			"Where f.CONSTRAINT_TYPE = 'R' And p.TABLE_NAME = :tbName";

		/// <summary>
		/// 取数据库存储过程名称SQL语句
		/// </summary>
		private const string SqlForAllProcedures="select OBJECT_NAME Name from user_objects where OBJECT_TYPE='PROCEDURE' order by OBJECT_NAME";
		
		/// <summary>
		/// 取数据库表名SQL语句
		/// </summary>
		private const string SqlForAllTables="select TNAME Name from tab where TABTYPE='TABLE'";
		
		/// <summary>
		/// 取数据库View的名称SQL语句
		/// </summary>
		private const string SqlForAllViews="select TNAME Name from tab where TABTYPE='VIEW'";

		/// <summary>
		/// 返回参数名
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public override string GetNamedParameter(string parameterName)
		{
			// Names that already carry the colon are returned unchanged, so calling this twice
			// does not double the prefix.
			if(!parameterName.StartsWith(this.NamedPrefix))
				return this.NamedPrefix+parameterName;
			return parameterName;
		}

		/// <summary>
		/// 返回自定义SQL参数名的前缀
		/// </summary>
		public override string NamedPrefix
		{
			get
			{
				return ":";
			}
		}

		/// <summary>
		/// 返回一个DataAdapter
		/// </summary>
		/// <returns></returns>
		public override IDbDataAdapter CreateDataAdapter()
		{
			return new OracleDataAdapter();
		}

		/// <summary>
		/// 返回一个数据库连接
		/// </summary>
		/// <returns></returns>
		public override IDbConnection CreateConnection()
		{
			return new OracleConnection(this.connectionString);
		}

		/// <summary>
		/// 返回一个SQL命令对象
		/// </summary>
		/// <returns></returns>
		public override IDbCommand CreateCommand()
		{
			return new OracleCommand();
		}

		/// <summary>
		/// 返回一个SQL参数
		/// </summary>
		/// <returns></returns>
		public override IDbDataParameter CreateParameter()
		{
			return new OracleParameter();
		}

		/// <summary>
		/// 自动取存储过程的参数信息
		/// </summary>
		/// <param name="cmd"></param>
		public override void DeriveParameters(IDbCommand cmd)
		{
            // A command that is not an OracleCommand is passed on as null.
            OracleCommandBuilder.DeriveParameters(cmd as OracleCommand);
		}

        /// <summary>
        /// 自动取存储过程的参数信息
        /// </summary>
        /// <param name="cmd"></param>
        public void DeriveParameters(OracleCommand cmd)
        {
            OracleCommandBuilder.DeriveParameters(cmd);
        }
		
		/// <summary>
		/// 用户自定义参数起始位置,从0开始
		/// </summary>
		public override int UserParametersStartIndex
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// 取Column得属性
		/// </summary>
		/// <param name="col"></param>
		private void LoadColumn(IDataReader reader,BaseColumnSchema col)
		{
			// The ordinals follow the select list in SqlForColumnInfoList; reordering that query
			// requires changing these indexes.
			col.ColumnType=(string)reader[1];
			col.Length=int.Parse(reader[2].ToString());
			// Precision and scale are null for non-numeric columns and default to zero here.
			col.Precision=reader.IsDBNull(3)?0:int.Parse(reader[3].ToString());
			col.Scale   =reader.IsDBNull(4)?0:int.Parse(reader[4].ToString());
			// The catalogue reports nullability as the letter Y or N; anything other than Y is
			// treated as not nullable.
			col.IsNullable=((string)reader[5]=="Y"?true:false);
			col.Order=short.Parse(reader[6].ToString());
			col.DefaultValue=reader.IsDBNull(7)?"":reader[7].ToString();
			col.Comment      =reader.IsDBNull(8)?"":reader[8].ToString();
			this.Dialect.CheckColumn(col);
		}
	
		/// <summary>
		/// User_Tab_Columns holds the columns of views as well as of tables.
		/// </summary>
		private void LoadAllColumns(INDOManager nm,BasicTableSchema tb)
		{
			StringBuilder sb=new StringBuilder();
			using(IDataReader colReader=nm.CreateStatement(SqlForColumnInfoList).MakeInParam("tbName",tb.Name).GetReader())
			{
				while(colReader.Read())
				{
					BaseColumnSchema col=tb is TableSchema?(BaseColumnSchema)new ColumnSchema():new ViewColumnSchema();
					col.Name=(string)colReader[0];
					// The column is added to the table before its details are read, so a failure
					// inside LoadColumn still leaves a named column in the table.
					tb.Columns.Add(col);
					LoadColumn(colReader,col);
					sb.Append(this.Quote(col.Name)).Append(",").Append(Environment.NewLine).Append("\t");
				}
			}
			// Each column appends its quoted name, a comma, a newline and a tab, so removing the
			// last separator drops the trailing one; for two columns A and B this
			// leaves the quoted A, comma, newline, tab, quoted B. When the table has no columns
			// the builder is empty and this call throws, which GetTableSchema catches and logs.
			sb.Remove(sb.Length-ColumnSeparator.Length,ColumnSeparator.Length);
			tb.strColumns=sb.ToString();
		}

		private void LoadPKs(INDOManager nm,TableSchema tb)
		{
			using(IDataReader pkReader=nm.CreateStatement(SqlForIndex).MakeInParam("tbName",tb.Name).GetReader())
			{
				while(pkReader.Read())
				{
					// Primary key columns are looked up by name in the columns loaded earlier, so
					// LoadAllColumns must run first or the indexer has nothing to match.
					ColumnSchema col=tb.Columns[pkReader.GetString(0)];
					col.IsPK=true;
					tb.key.Columns.Add(col);
				}
			}
		}
		private void LoadFKs(INDOManager nm,TableSchema tb)
		{
			using(IDataReader fkReader=nm.CreateStatement(SqlForFKs).MakeInParam("tbName",tb.Name).GetReader())
			{
				while(fkReader.Read())
				{
					RelationSchema rs=new RelationSchema();
					rs.PrimaryKeyTable=tb.Name;
					rs.ForeignKeyTable=fkReader.GetString(0);
					rs.ForeignKeyColumn=fkReader.GetString(1);
					rs.PrimaryKeyColumn=fkReader.GetString(2);
					tb.Relations.Add(rs);
				}
			}
		}

		/// <summary>
		/// 取数据库表名
		/// </summary>
		/// <returns></returns>
		internal override StringCollection GetTableList(INDOManager nm)
		{
			StringCollection tbNames=new StringCollection();
			try
			{
				using(IDataReader reader=nm.CreateStatement(SqlForAllTables).GetReader())
				{
					while(reader.Read())
					{
						tbNames.Add(reader.GetString(0));
					}
				}
			}
			catch(Exception exp)
			{
				// A failed catalogue query is logged and whatever names were read before the
				// failure are returned.
				log.Error(exp.Message,exp);
			}
			return tbNames;
		}
		/// <summary>
		/// 取数据库表名
		/// </summary>
		/// <returns></returns>
		public override StringCollection GetTableList()
		{
			return this.DbSchema.TableList;
		}

		/// <summary>
		/// 取数据库视图列表
		/// </summary>
		/// <returns></returns>
		internal override StringCollection GetViewList(INDOManager nm)
		{
			StringCollection vwNames=new StringCollection();
			try
			{
				using(IDataReader reader=nm.CreateStatement(SqlForAllViews).GetReader())
				{
					while(reader.Read())
					{
						vwNames.Add(reader.GetString(0));
					}
				}
			}
			catch(Exception exp)
			{
				log.Error(exp.Message,exp);
			}
			return vwNames;
		}

		/// <summary>
		/// 取数据库视图列表
		/// </summary>
		/// <returns></returns>
		public override StringCollection GetViewList()
		{
			return this.DbSchema.ViewList;
		}
		/// <summary>
		/// 取数据库存储过程列表
		/// </summary>
		/// <returns></returns>
		public override StringCollection GetSPList()
		{
			return GetNames(NDOManager.GetInstance(this),SqlForAllProcedures);
		}

		/// <summary>
		/// 取数据库Table的结构
		/// </summary>
		/// <returns></returns>
		public override TableSchema GetTableSchema(string tableName)
		{
			// Schemas are cached per table name, so repeated calls reuse the first result.
			if(this.DbSchema.Tables[tableName]!=null)
				return this.DbSchema.Tables[tableName];

			TableSchema tb=new TableSchema();
			tb.Name=tableName;

			// The table is cached before loading; if loading fails it is taken out again, so a
			// later call retries.
			this.DbSchema.Tables.Add(tb);
			try
			{
				using(INDOManager nm=NDOManager.GetInstance(this))  
				{				
					// The same manager runs all three catalogue queries, so it is kept open
					// between them.
					nm.AutoClose=false;

					//仅取单个表不能用Schema方式，取Cosnstrain无用户名Schema
					LoadAllColumns(nm,tb);
					LoadPKs(nm,tb);
					LoadFKs(nm,tb);
				}
			}
			catch(Exception exp)
			{
				this.DbSchema.Tables.Remove(tableName);
				log.Error(exp.Message,exp);
			}
			return tb;
		}
		/// <summary>
		/// 取View的结构
		/// </summary>
		/// <returns></returns>
		public override ViewSchema GetViewSchema(string vwName)
		{
			// Cached before loading, as tables are.
			if(this.DbSchema.Views[vwName]!=null)
				return this.DbSchema.Views[vwName];

			ViewSchema vw=new ViewSchema();
			vw.Name=vwName;
			this.DbSchema.Views.Add(vwName,vw);
			try
			{
				using(INDOManager nm=NDOManager.GetInstance(this))
				{
					LoadAllColumns(nm,vw);
				}
			}
			catch(Exception exp)
			{
				this.DbSchema.Views.Remove(vwName);
				log.Error(exp.Message,exp);
			}
			return vw;
		}
		
		/// <summary>
		/// 取存储过程的结构
		/// </summary>
		/// <returns></returns>
		public override ProcedureSchema GetSPSchema(string spName)
		{
			return base.GetSPSchema(spName);
		}
	}
}
