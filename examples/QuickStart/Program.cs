/*
 * Recreates the table Book by plain SQL, inserts three records through the record class, reloads
 * one by its id and saves a changed year, lists every record, then queries the titles older than
 * 1900.
 */
using System;
using System.Data;
using NDO;

namespace QuickStart
{
	/// <summary>
	/// A record of the table Book: the class name is the table name.
	/// </summary>
	public class Book : ActiveRecord
	{
		protected override ActiveRecord NewInstance()
		{
			return new Book();
		}
	}

	public static class Program
	{
		public static void Main()
		{
			// The manager comes from App.config (ConnectionString, ProviderType).
			INDOManager db = NDOManager.Instance;
			db.CreateStatement("DROP TABLE IF EXISTS Book").Update();
			db.CreateStatement("CREATE TABLE Book (id INT PRIMARY KEY, title VARCHAR(80) NOT NULL, year INT NULL)").Update();

			string[] titles = { "Dune", "Emma", "Ulysses" };
			for (int i = 0; i < titles.Length; i++)
			{
				Book book = new Book();
				// For i = 1 this writes id 2, Emma and 1961, the record that FindById loads below.
				book["id"] = i + 1;
				book["title"] = titles[i];
				book["year"] = 1960 + i;
				book.Save();
			}

			Book emma = (Book)ActiveRecord.FindById(typeof(Book), 2);
			Console.WriteLine("loaded:  " + emma["title"] + " " + emma["year"]);
			emma["year"] = 1815;
			emma.Save();

			foreach (Book book in new Book().Find())
			{
				Console.WriteLine("listed:  " + book["id"] + " " + book["title"] + " " + book["year"]);
			}

			DataTable old = new Query("Book").Select("title").Where("year", Op.LessThan, 1900).GetDataTable();
			// Rows[0] needs at least one match, and only Emma qualifies, because its year became
			// 1815 above.
			Console.WriteLine("queried: " + old.Rows.Count + " book(s) before 1900: " + old.Rows[0]["title"]);
		}
	}
}
