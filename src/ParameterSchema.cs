/*
 * Data holder for one stored-procedure parameter: each property stores or returns its field with
 * no checks or derived values. Fields start at their type defaults, such as a null Name and a Size
 * of zero. ParameterSchemaCollection matches parameters by this Name with an exact, case-sensitive
 * comparison.
 */
namespace NDO
{
	using System.Data;

	/// <summary>
	/// 存储过程参数的架构信息
	/// </summary>
	public class ParameterSchema
	{
		#region Properties

		/// <summary>
		/// 参数名称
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
		/// 数据库中的数据类型
		/// </summary>
		public string NativeType
		{
			set
			{
				nativeType = value;
			}
			get
			{
				return nativeType;
			}
		}

		/// <summary>
		/// .net中的数据类型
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
		/// 指示参数是一个输入参数、还是一个输出参数，
		/// 抑或支持输入、输出双向的参数
		/// </summary>
		public ParameterDirection Direction
		{
			set
			{
				direction = value;
			}
			get
			{
				return direction;
			}
		}

		/// <summary>
		/// 参数的长度
		/// </summary>
		public int Size
		{
			set
			{
				size = value;
			}
			get
			{
				return size;
			}
		}

		/// <summary>
		/// 参数的小数位数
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
		/// 参数的精度（双Size）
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
		/// 参数是否允许为null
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

		#endregion

		#region Members

		private string name;
		private string nativeType;
		private DbType dbType;
		private ParameterDirection direction;
		private int size;
		private int scale;
		/// <summary>
		/// Stored apart from Size, and no code here links the two.
		/// </summary>
		private int precision;
		private bool isNullable;
		#endregion

		public ParameterSchema()
		{
		}
	}
}
