namespace NDO
{
	/// <summary>
	/// An ORDER BY clause; Asc and Desc add their columns in call order.
	/// </summary>
	public class OrderBy
	{
		private string sqlString = "";

		public OrderBy()
		{
		}

		/// <param name="orderBy">the clause without ORDER BY, for example "id DESC"</param>
		public OrderBy(string orderBy)
		{
			Append(orderBy);
		}

		public OrderBy Asc(params string[] columns)
		{
			foreach (string column in columns)
			{
				Append(column + " ASC");
			}
			return this;
		}

		public OrderBy Desc(params string[] columns)
		{
			foreach (string column in columns)
			{
				Append(column + " DESC");
			}
			return this;
		}

		private void Append(string item)
		{
			sqlString += (sqlString == "" ? "ORDER BY " : ", ") + item;
		}

		public string SqlString
		{
			get { return sqlString; }
		}

		public override string ToString()
		{
			return sqlString;
		}
	}
}
