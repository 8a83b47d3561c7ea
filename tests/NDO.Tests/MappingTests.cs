/*
 * Checks how statement results become objects: typed lists filled by property name, entities, row
 * maps, and stored-procedure results with output parameters. It also runs positional ODBC
 * parameters against MariaDB. The assertions assume five Person rows, ids 1 to 5, named ann, bob,
 * cid, dan and eve, with no age for dan.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using NDO.Driver;
using NDO.Impl;
using Xunit;

namespace NDO.Tests
{
	/// <summary>
	/// A plain target type. Columns are copied to properties of the same name, and Note keeps its
	/// initial "unset" when the select has no note column.
	/// </summary>
	public class PersonRow
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public long? Age { get; set; }
		public string Note { get; set; } = "unset";
	}

	public class MappingTests
	{
		[Fact]
		public void RowsBecomeObjectsMapsAndEntities()
		{
			INDOManager db = TestDb.Reset();
			IList rows = db.CreateStatement("SELECT id, name, age FROM Person ORDER BY id").ForList(typeof(PersonRow));
			Assert.Equal(5, rows.Count);
			PersonRow ann = (PersonRow)rows[0];
			// age comes back as a long, so the nullable long property receives 30L.
			Assert.Equal(new object[] { 1, "ann", 30L }, new object[] { ann.Id, ann.Name, ann.Age });
			Assert.Null(((PersonRow)rows[3]).Age);

			PersonEntity cid = (PersonEntity)db.CreateStatement("SELECT * FROM Person WHERE id = @id").MakeInParam("id", 3).ForEntity(typeof(PersonEntity));
			Assert.Equal("cid", cid["name"]);
			// A select that finds no row yields null rather than an empty entity.
			Assert.Null(db.CreateStatement("SELECT * FROM Person WHERE id = 99").ForEntity(typeof(PersonEntity)));

			ArrayList list = new ArrayList();
			db.CreateStatement("SELECT name FROM Person ORDER BY id").FillList(list, typeof(PersonRow));
			Assert.Equal("eve", ((PersonRow)list[4]).Name);

			Map map = db.CreateStatement("SELECT name, age FROM Person WHERE id = 2").GetRowMap();
			Assert.Equal("bob", map.GetValue("name"));
			Assert.Equal(25, map["age"]);
			// The statement is expected to have closed its connection after each read.
			Assert.False(db.IsOpen());
		}

		[Fact]
		public void RangesAndMissingColumns()
		{
			INDOManager db = TestDb.Reset();
			// Start index 1 and count 2 skip ann and take ids 2 and 3.
			IList range = db.CreateStatement("SELECT id, name FROM Person ORDER BY id").ForList(typeof(PersonRow), 1, 2);
			Assert.Equal(new object[] { 2, 3 }, new object[] { ((PersonRow)range[0]).Id, ((PersonRow)range[1]).Id });
			Assert.Equal("unset", ((PersonRow)range[0]).Note);
			ArrayList list = new ArrayList();
			// Starting at 4 with a count past the end returns only the last row.
			db.CreateStatement("SELECT id FROM Person ORDER BY id").FillList(list, typeof(PersonRow), 4, 10);
			Assert.Equal(5, ((PersonRow)Assert.Single(list)).Id);
			Assert.False(db.IsOpen());
		}

		[Fact]
		public void ProcedureReturnsRowsAndOutValues()
		{
			INDOManager db = TestDb.Reset();
			Procedure sp = new Procedure(db, "PersonsOlder");
			// Parameters chain on the procedure, and out values stay readable after the call. With
			// minAge 29 the procedure returns ann, cid and eve and sets cnt to 3.
			DataTable older = sp.MakeInParam("minAge", 29).MakeOutParam("cnt", DbType.Int32, 4).GetDataTable();
			Assert.Equal(3, older.Rows.Count);
			Assert.Equal(3, Convert.ToInt32(sp.GetOutValue("cnt")));
			Assert.Equal(3, sp.GetInt32("cnt"));

			IProcedure again = new Procedure(db, "PersonsOlder").MakeInParam("minAge", 34).MakeOutParam("cnt", DbType.Int32, 4);
			again.Update();
			Assert.Equal(2, Convert.ToInt32(again["cnt"]));
			// OutParams keys carry the driver's prefix, so "cnt" is found as "@cnt".
			Assert.True(again.OutParams.Contains("@cnt"));
			// With minAge 39 only cid is left, so the count would be 1; the expected 3 is cid's
			// id, read as the scalar.
			Assert.Equal(3, Convert.ToInt32(new Procedure(db, "PersonsOlder").MakeInParam("minAge", 39).MakeOutParam("cnt", DbType.Int32, 4).GetScalar()));
		}

		[Fact]
		public void ProcedureRunsAgainAndReadsRowsBesideOutValues()
		{
			INDOManager db = TestDb.Reset();
			IProcedure sp = new Procedure(db, "PersonsOlder").MakeInParam("minAge", 29).MakeOutParam("cnt", DbType.Int32, 4);
			using (IDataReader reader = sp.GetReader())
			{
				Assert.True(reader.Read());
				Assert.Equal("ann", reader["name"]);
			}
			// The out value is read after the reader is disposed. The same procedure object then
			// runs again through ForList and Update.
			Assert.Equal(3, Convert.ToInt32(sp["cnt"]));
			Assert.Equal(3, sp.ForList(typeof(PersonRow)).Count);
			Assert.Equal(3, Convert.ToInt32(sp.OutParams["@cnt"]));
			sp.MakeInParam("minAge", 34).Update();
			Assert.Equal(2, Convert.ToInt32(sp["cnt"]));

			// Explicit NDOParameter objects replace the chained calls; minAge 39 leaves only cid.
			NDOParameter minAge = new NDOParameter("minAge", 39, DbType.Int32, 4, ParameterDirection.Input);
			NDOParameter cnt = new NDOParameter("cnt", DbType.Int32, 4, ParameterDirection.Output);
			Assert.Equal("cid", Assert.Single(new Procedure(db, "PersonsOlder").GetDataTable(minAge, cnt).Rows.Cast<DataRow>())["name"]);
		}

		[Fact]
		public void ProcedureTakesPositionalValuesInDeclaredOrder()
		{
			INDOManager db = TestDb.Reset();
			Procedure sp = new Procedure(db, "PersonsOlder");
			// Positional values bind in the declared order, so 29 goes to minAge and null fills
			// the out slot cnt.
			Assert.Equal(3, sp.GetDataTable(29, null).Rows.Count);
			Assert.Equal(3, Convert.ToInt32(sp.GetOutValue("cnt")));
			// A single value for this two-parameter procedure is expected to be refused.
			Assert.Throws<ArgumentException>(() => new Procedure(db, "PersonsOlder").Update(29));
		}

		[Fact]
		public void OdbcDriverRunsPositionalParametersOnMariaDb()
		{
			TestDb.Reset();
			INDOManager db = NDOManager.GetInstance("Driver={MariaDB Unicode};Server=127.0.0.1;Port=3306;Database=ndo_test;Uid=ndo;Pwd=ndo");
			Assert.IsType<OdbcDriver>(db.Driver);
			// ODBC binds the "?" markers by position, so the MakeInParam names matter only through
			// their order. Age over 28 in dept 2 leaves cid.
			DataTable rows = db.CreateStatement("SELECT name FROM Person WHERE age > ? AND dept_id = ? ORDER BY id").MakeInParam("age", 28).MakeInParam("dept", 2).GetDataTable();
			Assert.Equal("cid", Assert.Single(rows.Rows.Cast<DataRow>())["name"]);
			Assert.Equal(1, db.CreateStatement("UPDATE Person SET note = ? WHERE id = ?").MakeInParam("note", "odbc").MakeInParam("id", 5).Update());
			Assert.Equal("odbc", db.CreateStatement("SELECT note FROM Person WHERE id = ?").MakeInParam("id", 5).GetScalar());
		}
	}
}
