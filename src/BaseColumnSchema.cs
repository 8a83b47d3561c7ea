/*
 * Plain column description filled in by callers: each property stores or returns its field with no
 * checks, and IsUserType is the only derived value. Table and view column classes extend it, and
 * the column collections key it by Name.
 */
namespace NDO
{
	using System;
	using System.Data;

	/// <summary>
	/// BaseColumnSchema 的摘要说明。
	/// </summary>
	public class BaseColumnSchema
	{
		#region Members

		private short order;
		private string columnType;
		private string sysType;
		/// <summary>
		/// Starts at the DbType enum's zero value until a caller sets it.
		/// </summary>
		private DbType dbType;
		private string name;
		private int length;
		/// <summary>
		/// A column counts as not nullable until a caller sets this.
		/// </summary>
		private bool isNullable = false;
		private string defaultValue;
		private int precision;
		private int scale;
		private string comment;

		#endregion

		public BaseColumnSchema()
		{
		}

		#region Properties

		/// <summary>
		/// 序号
		/// </summary>
		public short Order
		{
			set
			{
				order = value;
			}
			get
			{
				return order;
			}
		}

		/// <summary>
		/// 数据库中列的类型
		/// </summary>
		public string ColumnType
		{
			set
			{
				columnType = value;
			}
			get
			{
				return columnType;
			}
		}

		/// <summary>
		/// 原生数据库底层类型
		/// </summary>
		public string SystemType
		{
			set
			{
				sysType = value;
			}
			get
			{
				return sysType;
			}
		}

		/// <summary>
		/// .net 中的类型。
		/// </summary>
		public DbType DbType
		{
			set
			{
				dbType = value;
			}
			get
			{
				return dbType;
			}
		}

		/// <summary>
		/// 返回是否是用户类型
		/// </summary>
		public bool IsUserType
		{
			get
			{
				// No recorded system type counts as a user type. Otherwise the declared and system
				// type names are compared trimmed and lower-cased, so "NVarChar " against
				// "nvarchar" is not a user type, while a declared name that differs from its
				// system type is.
				if (sysType == null)
					return true;
				return columnType.ToLower().Trim() != sysType.ToLower().Trim();
			}
		}

		/// <summary>
		/// 列名
		/// </summary>
		public string Name
		{
			set
			{
				name = value;
			}
			get
			{
				return name;
			}
		}

		/// <summary>
		/// 列长度，只有字符列才返回有效值，其他返回0
		/// </summary>
		public int Length
		{
			set
			{
				length = value;
			}
			get
			{
				return length;
			}
		}

		/// <summary>
		/// 是否允许为空
		/// </summary>
		public bool IsNullable
		{
			set
			{
				isNullable = value;
			}
			get
			{
				return isNullable;
			}
		}

		/// <summary>
		/// 列的精度。 
		///	只是数字列，其他列返回-1
		/// </summary>
		public int Precision
		{
			set
			{
				precision = value;
			}
			get
			{
				return precision;
			}
		}

		/// <summary>
		/// 例的小数位数
		/// </summary>
		public int Scale
		{
			set
			{
				scale = value;
			}
			get
			{
				return scale;
			}
		}

		/// <summary>
		/// 列的说明
		/// </summary>
		public string Comment
		{
			set
			{
				comment = value;
			}
			get
			{
				return comment;
			}
		}

		/// <summary>
		/// 列的缺省值
		/// </summary>
		public string DefaultValue
		{
			set
			{
				defaultValue = value;
			}
			get
			{
				return defaultValue;
			}
		}

		#endregion
		
	}
}
