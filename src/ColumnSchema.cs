/*
 * Table column description that adds key and constraint flags to the base column data. Every flag
 * starts false and changes only through its setter.
 */
namespace NDO
{
	/// <summary>
	/// 数据库表列描述，直接派生与基础列架构描述类，增加与表主外键有关的信息。
	/// </summary>
	public class ColumnSchema : BaseColumnSchema
	{
		
		#region Members
		private bool isIndentity = false;
		private bool isPK = false;
		private bool isFK = false;
		private bool isUnique = false;
		private bool isCheck = false;
		/// <summary>
		/// Held apart from the base DefaultValue, since SqlDefualtValue reads and writes only this
		/// field, so the two defaults can differ.
		/// </summary>
		private string sqlDefaultValue;
		private bool isComputeColumn = false;

		#endregion

		public ColumnSchema()
		{
		}

		#region Properties

		/// <summary>
		/// 是否是自动编号列
		/// </summary>
		public bool IsIndentity
		{
			set
			{
				isIndentity = value;
			}
			get
			{
				return isIndentity;
			}
		}

		/// <summary>
		/// 是否是主键
		/// </summary>
		public bool IsPK
		{
			set
			{
				isPK = value;
			}
			get
			{
				return isPK;
			}
		}

		/// <summary>
		/// 是否是外键
		/// </summary>
		public bool IsFK
		{
			set
			{
				isFK = value;
			}
			get
			{
				return isFK;
			}
		}

		/// <summary>
		/// 是否有唯一索引
		/// </summary>
		public bool IsUnique
		{
			set
			{
				isUnique = value;
			}
			get
			{
				return isUnique;
			}
		}

		/// <summary>
		/// 是否有check约束
		/// </summary>
		public bool IsCheck
		{
			set
			{
				isCheck = value;
			}
			get
			{
				return isCheck;
			}
		}

		/// <summary>
		/// 是否是计算列
		/// </summary>
		public bool IsComputeColumn
		{
			set
			{
				isComputeColumn = value;
			}
			get
			{
				return isComputeColumn;
			}
		}

		/// <summary>
		/// 获取Sql默认值
		/// </summary>
		public string SqlDefualtValue
		{
			set
			{
				sqlDefaultValue = value;
			}
			get
			{
				return sqlDefaultValue;
			}
		}

		#endregion

	}
}
