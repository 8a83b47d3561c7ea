using System;

namespace NDO.Common
{
	/// <summary>
	/// Argument checks shared by the query, statement and driver classes.
	/// </summary>
	public sealed class ArgumentValidation
	{
		private ArgumentValidation()
		{
		}

		public static void CheckForNullReference(object variable, string variableName)
		{
			if (variable == null)
			{
				throw new ArgumentNullException(variableName);
			}
		}

		public static void CheckForEmptyString(string variable, string variableName)
		{
			CheckForNullReference(variable, variableName);
			if (variable.Length == 0)
			{
				throw new ArgumentException(variableName + " must not be empty.", variableName);
			}
		}
	}
}
