/*
 * Plain settable state, with no checks or conversions. The four-argument constructor leaves Value
 * null, which suits an output parameter that is read after the run.
 */
using System.Data;

namespace NDO
{
	/// <summary>
	/// A parameter with its type, size and direction, for the statements to hand to the driver.
	/// </summary>
	public class NDOParameter
	{
		private string parameterName;
		private object value;
		private DbType dbType;
		private int size;
		private ParameterDirection direction;

		public NDOParameter(string parameterName, DbType dbType, int size, ParameterDirection direction)
		{
			this.parameterName = parameterName;
			this.dbType = dbType;
			this.size = size;
			this.direction = direction;
		}

		/// <summary>
		/// Chains to the four-argument constructor, so setting the value is the only extra step.
		/// </summary>
		public NDOParameter(string parameterName, object value, DbType dbType, int size, ParameterDirection direction)
			: this(parameterName, dbType, size, direction)
		{
			this.value = value;
		}

		public string ParameterName
		{
			get { return parameterName; }
			set { parameterName = value; }
		}

		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public DbType DbType
		{
			get { return dbType; }
			set { dbType = value; }
		}

		public int Size
		{
			get { return size; }
			// Any size is stored as given; zero or a negative value is not rejected here.
			set { size = value; }
		}

		public ParameterDirection Direction
		{
			get { return direction; }
			set { direction = value; }
		}
	}
}
