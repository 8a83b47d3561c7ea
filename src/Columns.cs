namespace NDO
{
	using System;

	
	/// <summary>
	/// 类Colums实现规定表的那些字段被读取，并且
	/// 实现基本的字段次序的更改。
	/// </summary>
	public class Columns : ICriteriaBase
	{
		#region Fileds

		private string[] fields;
		private string sqlString = "";

		#endregion

		/// <summary>
		/// 构造函数，将字符串数据分解成
		/// 列名的数组
		/// </summary>
		/// <param name="fields">可单列、可多列（以逗号分隔），也可以是"*"，表示对列名的全列读取。</param>
		public Columns(params string[] fields)
		{
			// The array is kept as given, so changing its elements later does not update
			// SqlString.
			this.fields=fields;
			// Names are joined without quoting or trimming: ("a","b") gives "a,b". Null or no
			// arguments leave "".
			if (fields != null && fields.Length > 0) this.sqlString = String.Join(",",fields);
			
		}

		/// <summary>
		/// 列名的数组
		/// </summary>
		public string[] Fields
		{
			get{return fields;}
			set
			{
				fields = value;
				// Recomputed here so that SqlString follows the new array.
				sqlString = (fields != null && fields.Length > 0) ? String.Join(",",fields) : "";
			}
		}

		/// <summary>
		/// 将数组转换为可执行的默认字符串
		/// 列名以逗号来区别。
		/// </summary>
		public string SqlString
		{
			get{return sqlString;}
		}

		/// <summary>
		/// 转换为字符串
		/// </summary>
		/// <returns>当前类对象的字符串表示</returns>
		public override string ToString()
		{
			return sqlString;
		}
	}
}
