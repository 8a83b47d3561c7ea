/*
 * Oracle driver on top of the OLE DB driver base: it fixes the Oracle dialect and ":"-prefixed
 * named parameters, limits schema lookups to the connecting user's objects, and turns OLE DB
 * schema rows into column schemas.
 */
using System;
using System.Data;
using System.Data.OleDb;
using NDO.Common.Log;

namespace NDO.Driver
{
	/// <summary>
	/// Oracle的OLEDB 驱动器
	/// 无ColDescriptions
	/// </summary>
	public class OracleOledbDriver:OledbDriver
	{
		private Dialect dialect=new OracleDialect();
		/// <summary>
		/// Owner name cached by DbOwner after its first read.
		/// </summary>
		private string dbOwner=null;
		
		/// <summary>
		/// 返回SQL方言类
		/// </summary>
		public override Dialect Dialect
		{
			get
			{
				return this.dialect;
			}
			set{}
		}

		/// <summary>
		/// 描述是否在SQL语句中用参数名前缀（true为有，false为没有）
		/// </summary>
		public override bool UseNamedPrefixInSql
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// 描述参数是否使用命名参数（true为是，false为不是）
		/// </summary>
		public override bool UseNamedPrefixInParameter
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 参数名称的前缀
		/// </summary>
		public override string NamedPrefix
		{
			get
			{
				return ":";
			}
		}
		/// <summary>
		/// 设置过滤器数组,实现过滤功能
		/// </summary>
		/// <param name="filter"></param>
		protected override void PrepareFilter(string[] filter)
		{
			// Fills the second slot of the filter array with the owner, so schema queries return
			// only the connecting user's objects.
			filter[1]=DbOwner;
		}

		private string DbOwner
		{
			get
			{
				if(dbOwner!=null)
					return dbOwner;
				// Upper-cased because Oracle stores unquoted owner names in upper case.
				dbOwner=DbConnectionString.Parse(this.connectionString).User.ToUpper();
				return dbOwner;
			}
		}
		/// <summary>
		/// 取Column得属性
		/// </summary>
		/// <param name="col"></param>
		protected override void LoadColumn(DataRow row,BaseColumnSchema colSchema)
		{
			colSchema.Name=(string)row["COLUMN_NAME"];
			//这里将parameter的数据类型放在ColumnType属性里了，这点注意点
			colSchema.ColumnType=((OleDbType)Enum.Parse(typeof(OleDbType),row["DATA_TYPE"].ToString())).ToString();
			colSchema.Order=short.Parse(row["ORDINAL_POSITION"].ToString());
			colSchema.IsNullable=bool.Parse(row["IS_NULLABLE"].ToString());
			if(!row.IsNull("NUMERIC_PRECISION"))
				colSchema.Length=int.Parse(row["NUMERIC_PRECISION"].ToString());
			if(!row.IsNull("NUMERIC_SCALE"))
				colSchema.Scale=int.Parse(row["NUMERIC_SCALE"].ToString());
			if(!row.IsNull("DESCRIPTION"))
				colSchema.Comment=(string)row["DESCRIPTION"];
			this.Dialect.CheckColumn(colSchema);
		}

	}
}
