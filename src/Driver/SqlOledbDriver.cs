using System;
using System.Data;
using System.Data.OleDb;

namespace NDO.Driver
{
	public class SqlOledbDriver : OledbDriver
	{
		private Dialect dialect = new MsSql2000Dialect();

		public override Dialect Dialect
		{
			set{}
			get{return this.dialect;}
		}
			/// <summary>
			/// Rows for names starting with "dt_" and names ending in ";0" are rejected; for the
			/// rest, one trailing ";1" suffix is removed.
			/// </summary>
			protected override bool IsCheckPass(DataRow row)
			{
				string name = (string)row["PROCEDURE_NAME"];
				if (name.StartsWith("dt_")) 
				{
					return false;
				}
				if (name.EndsWith(";0")) 
				{
					return false;
				}
				// Only the one ";1" suffix goes, so "proc1;1" becomes "proc1".
				row["PROCEDURE_NAME"] = name.EndsWith(";1") ? name.Substring(0, name.Length - 2) : name;
				return true;
			}
	}
}
