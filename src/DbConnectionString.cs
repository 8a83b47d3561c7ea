using System.Data.Common;

namespace NDO
{
	/// <summary>
	/// The parts of a connection string that the drivers read.
	/// </summary>
	public class DbConnectionString
	{
		private string user;

		/// <summary>
		/// The value of User ID, UID or User, or null.
		/// </summary>
		public string User
		{
			get { return user; }
		}

		public static DbConnectionString Parse(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			DbConnectionString result = new DbConnectionString();
			foreach (string key in new string[] { "User ID", "UID", "User" })
			{
				if (builder.ContainsKey(key))
				{
					result.user = builder[key].ToString();
					break;
				}
			}
			return result;
		}
	}
}
