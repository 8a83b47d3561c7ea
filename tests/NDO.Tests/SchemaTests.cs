/*
 * Checks that the driver reads MySQL catalog data for the tables, view and procedure built by
 * TestDb, and that Query pages rows by a page index and size. Each test calls TestDb.Reset first
 * so the five Person rows are in place.
 */
using System;
using System.Data;
using NDO.Driver;
using Xunit;

namespace NDO.Tests
{
	public class SchemaTests
	{
		[Fact]
		public void MySqlDriverReadsTablesViewsAndProcedures()
		{
			TestDb.Reset();
			DBDriver driver = DBDriver.Instance;
			Assert.True(driver.GetTableList().Contains("Person"));
			// A view must show up only through GetViewList, never among base tables.
			Assert.False(driver.GetTableList().Contains("PersonView"));
			Assert.True(driver.GetViewList().Contains("PersonView"));
			Assert.True(driver.GetSPList().Contains("PersonsOlder"));

			TableSchema person = driver.GetTableSchema("Person");
			Assert.Equal(new[] { "id", "name", "age", "dept_id", "note" }, new[] { person.Columns[0].Name, person.Columns[1].Name, person.Columns[2].Name, person.Columns[3].Name, person.Columns[4].Name });
			// strColumns joins the backquoted names with a comma, a line break and a tab, so five
			// columns give four separators.
			Assert.Equal("`id`,\n\t`name`,\n\t`age`,\n\t`dept_id`,\n\t`note`".Replace("\n", System.Environment.NewLine), person.strColumns);
			Assert.Equal("id", person.Key.Columns[0].Name);
			Assert.True(person.Columns["id"].IsPK);
			Assert.Equal(DbType.Int32, person.Columns["age"].DbType);
			Assert.Equal(DbType.String, person.Columns["name"].DbType);
			Assert.Equal(50, person.Columns["name"].Length);
			Assert.False(person.Columns["name"].IsNullable);
			Assert.True(person.Columns["age"].IsNullable);
			Assert.Equal("free text", person.Columns["note"].Comment);
			// A repeated request must return the same instance, while a missing table gives an
			// empty column list and must be read again once it exists.
			Assert.Same(person, driver.GetTableSchema("Person"));
			TestDb.Run("DROP TABLE IF EXISTS Later");
			Assert.Empty(driver.GetTableSchema("Later").Columns);
			TestDb.Run("CREATE TABLE Later (id INT)");
			Assert.Single(driver.GetTableSchema("Later").Columns);
			TestDb.Run("DROP TABLE Later");

			TableSchema item = driver.GetTableSchema("Item");
			Assert.True(item.Columns["id"].IsIndentity);
			Assert.False(item.Columns["title"].IsIndentity);
			Assert.Equal(10, item.Columns["price"].Precision);
			Assert.Equal(2, item.Columns["price"].Scale);
			Assert.Equal(DbType.Decimal, item.Columns["price"].DbType);
			Assert.Equal(DbType.DateTime, item.Columns["made"].DbType);

			// Dept's relation describes the foreign key declared on Person.dept_id, seen from the
			// referenced table.
			RelationSchema rs = driver.GetTableSchema("Dept").Relations[0];
			Assert.Equal(new[] { "Dept", "id", "Person", "dept_id" }, new[] { rs.PrimaryKeyTable, rs.PrimaryKeyColumn, rs.ForeignKeyTable, rs.ForeignKeyColumn });

			ViewSchema view = driver.GetViewSchema("PersonView");
			Assert.Equal(3, view.Columns.Count);
			Assert.Equal(DbType.Int32, view.Columns["age"].DbType);

			ProcedureSchema sp = driver.GetSPSchema("PersonsOlder");
			Assert.Equal(2, sp.Parameters.Count);
			// Parameters are keyed with an @ prefix even though the procedure declares plain cnt.
			Assert.Equal(ParameterDirection.Output, sp.Parameters["@cnt"].Direction);
		}

		[Fact]
		public void QueryPagesThroughMySqlLimit()
		{
			TestDb.Reset();
			// Pages are zero-based: with size 2, page 0 holds ids 1 and 2, page 1 holds 3 and 4,
			// page 2 only 5, and page 3 is empty.
			DataTable page0 = new Query("Person").GetDataSet(0, 2).Tables[0];
			Assert.Equal(new object[] { 1, 2 }, new[] { page0.Rows[0]["id"], page0.Rows[1]["id"] });
			DataTable page1 = new Query("Person").GetDataSet(1, 2).Tables[0];
			Assert.Equal(new object[] { 3, 4 }, new[] { page1.Rows[0]["id"], page1.Rows[1]["id"] });
			using (IDataReader reader = new Query("Person").GetReader(2, 2))
			{
				Assert.True(reader.Read());
				Assert.Equal(5, reader["id"]);
				Assert.False(reader.Read());
			}
			Assert.Equal(0, new Query("Person").GetDataSet(3, 2).Tables[0].Rows.Count);
			// Paging the view fails unless an order column such as id is named.
			Assert.ThrowsAny<ArgumentException>(() => new Query("PersonView").GetDataSet(0, 3));
			Assert.Equal(3, new Query("PersonView").GetDataSet("id", 0, 3).Tables[0].Rows.Count);
		}
	}
}
