using System.Collections;

namespace NDO
{
	/// <summary>
	/// Column values by column name: the values of a record or entity, or one row of a statement.
	/// </summary>
	public class Map : Hashtable
	{
		public object GetValue(string name)
		{
			return this[name];
		}
	}
}
