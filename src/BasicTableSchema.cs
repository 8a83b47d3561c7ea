namespace NDO
{
	using System;


	/// <summary>
	/// 默认表架构类
	/// </summary>
	public class BasicTableSchema
	{
		#region Members

		private string owner;
		private string name;
		private string fullName;
		
		/// <summary>
		/// 存储表列的列表，仅供程序内部使用。
		/// </summary>
		public string strColumns;

		/// <summary>
		/// 表列的集合
		/// </summary>
		protected BaseColumnSchemaCollection columns = null;

		#endregion

		public BasicTableSchema()
		{
		}

		#region Properties

		/// <summary>
		/// 表所属用户或组
		/// </summary>
		public string Owner
		{
			set
			{
				owner = value;
			}
			get
			{
				return owner;
			}
		}

		/// <summary>
		/// 表名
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
		/// 表的完全限定名，
		///		如果指定了Owner，则返回Owner.TableName
		///		如果没有指定Owner，则返回表名。
		/// </summary>
		public string FullName
		{
			get
			{
				// A blank or whitespace Owner gives the bare name. Owner "dbo" and Name "Orders"
				// give "dbo.Orders", unquoted.
				if (owner != null && owner.Trim() != "")
				{
					fullName = owner + "." + name;
				}
				else
				{
					fullName = name;
				}
				return fullName;
			}
		}

		/// <summary>
		/// 列的集合
		/// </summary>
		public virtual BaseColumnSchemaCollection Columns
		{
			set
			{
				columns = value;
			}
			get
			{
				return columns;
			}
		}

		#endregion

	}
}
