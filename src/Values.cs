using System.Text;

namespace NDO
{
	/// <summary>
	/// The VALUES list of an INSERT. Each value is bound under the name of its insert column (or of
	/// the table column at its position), or written as a literal when the query is not
	/// parameterised.
	/// </summary>
	public class Values : ICriteriaBase
	{
		private Query query;
		private object[] values;

		public Values(Query query, params object[] values)
		{
			this.query = query;
			this.values = values;
		}

		public string SqlString
		{
			get
			{
				string[] names = query.insertColumns == null ? null : query.insertColumns.SqlString.Split(',');
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < values.Length; i++)
				{
					if (query.IsParamQuery)
					{
						string name = (names != null && names.Length == values.Length) ? names[i].Trim() : query.Table.Columns[i].Name;
						query.Params[name] = values[i];
						sb.Append(query.Provider.FormatParameterForSql(name));
					}
					else
					{
						sb.Append(Literal(values[i]));
					}
					sb.Append(", ");
				}
				if (sb.Length > 0)
				{
					sb.Length -= 2;
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// A value as SQL text: numbers in the invariant culture, NULL, anything else quoted with its
		/// quotes doubled, as the criteria write their values.
		/// </summary>
		internal static string Literal(object value)
		{
			if (value == null || value == System.DBNull.Value)
			{
				return "NULL";
			}
			if (AbtractCriteria.IsNumeric(value))
			{
				return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			}
			return "'" + value.ToString().Replace("'", "''") + "'";
		}

		public override string ToString()
		{
			return SqlString;
		}
	}
}
