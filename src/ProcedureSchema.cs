/*
 * Describes a stored procedure by owner, name and parameters. Parameters starts as an empty
 * collection, and FullName is derived from owner and name on each read.
 */
namespace NDO
{
	using System;

	/// <summary>
	/// 存储过程的架构信息
	/// </summary>
	public class ProcedureSchema
	{
		#region Members
		private string owner;
		private string name;
		private string fullName;
		private ParameterSchemaCollection parameters = new ParameterSchemaCollection();
		#endregion

		public ProcedureSchema()
		{
		}

		#region Properties

		/// <summary>
		/// 存储过程所属的用户或组
		/// </summary>
		public string Owner
		{
			set
			{
				this.owner = value;
			}
			get
			{
				return owner;
			}
		}

		/// <summary>
		/// 存储过程名称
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
		/// 返回用户名（组名）.表名样式
		/// </summary>
		public string FullName
		{
			get
			{
				// Rebuilt on every read, so the field only holds the last result. Owner "dbo" and
				// name "GetUser" give "dbo.GetUser", while a null or blank owner gives just the
				// name.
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
		/// 参数集合
		/// </summary>
		public ParameterSchemaCollection Parameters
		{
			set
			{
				parameters = value;
			}
			get
			{
				return parameters;
			}
		}

		#endregion
	}
}
