using System.Text;
using NDO.Driver;

namespace NDO
{
	/// <summary>
	/// Turns a filter, the text of a WHERE clause such as "age > @age AND name LIKE @name", into
	/// SQL for the driver: words that name a column of the table are quoted the driver's way.
	/// String literals, names already quoted and '@' parameter tokens stay as written; the query
	/// maps the '@' tokens to the driver's parameter form.
	/// </summary>
	public class FilterParser
	{
		private BasicTableSchema table;
		private DBDriver driver;
		private string filter = "";

		public FilterParser(BasicTableSchema table, DBDriver driver)
		{
			this.table = table;
			this.driver = driver;
		}

		public string Filter
		{
			get { return filter; }
			set { filter = value; }
		}

		public string Parse()
		{
			if (filter == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			char open = driver.Dialect.OpenQuote;
			char close = driver.Dialect.CloseQuote;
			int i = 0;
			while (i < filter.Length)
			{
				char c = filter[i];
				int end;
				if (c == '\'' || c == open)
				{
					// A literal or a quoted name runs to its closing quote; a doubled quote stays
					// inside it.
					char closing = c == '\'' ? '\'' : close;
					end = i + 1;
					while (end < filter.Length)
					{
						if (filter[end] == closing)
						{
							if (end + 1 < filter.Length && filter[end + 1] == closing)
							{
								end += 2;
								continue;
							}
							end++;
							break;
						}
						end++;
					}
					sb.Append(filter, i, end - i);
				}
				else if (c == '@' || char.IsLetter(c) || c == '_')
				{
					end = i + 1;
					while (end < filter.Length && (char.IsLetterOrDigit(filter[end]) || filter[end] == '_'))
					{
						end++;
					}
					string word = filter.Substring(i, end - i);
					sb.Append(c != '@' && table.Columns[word] != null ? driver.Quote(word) : word);
				}
				else
				{
					end = i + 1;
					sb.Append(c);
				}
				i = end;
			}
			return sb.ToString();
		}
	}
}
