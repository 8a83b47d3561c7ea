using System;

namespace NDO
{
	/// <summary>
	/// Line breaks that lay out the generated SQL.
	/// </summary>
	public sealed class Cons
	{
		public static readonly string NewLine = Environment.NewLine;
		public static readonly string NewLineTab = Environment.NewLine + "\t";
		public static readonly string NewLineTab2 = Environment.NewLine + "\t\t";

		private Cons()
		{
		}
	}
}
