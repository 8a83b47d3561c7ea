/*
 * Exercises ActiveRecord and Entity types over the Person, Dept and Item tables. It covers saving,
 * loading by key or from a reader, finding by example fields, paging with totals, has-many
 * relations, and the EntityQuery returned by Find. Subclasses register their relations in static
 * constructors. One driver subclass swaps in a dialect without identity select in insert, so
 * paging totals are checked on both paths.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Xunit;

namespace NDO.Tests
{
	public class Person : ActiveRecord
	{
		/// <summary>
		/// Lets lookups return Person objects, which the tests cast back to Person.
		/// </summary>
		protected override ActiveRecord NewInstance()
		{
			return new Person();
		}
	}

	public class Dept : ActiveRecord
	{
		static Dept()
		{
			// Each registration gives the relation name, child type, foreign key column, ORDER BY
			// text and an optional extra condition. Persons orders by id descending, and Elders
			// adds age > 28.
			RegisteHasMany("Persons", typeof(Person), "dept_id", "id DESC", null);
			RegisteHasMany("Elders", typeof(Person), "dept_id", "id", "age > 28");
		}

		public IList Persons
		{
			get { return GetMany("Persons"); }
		}

		public IList Elders
		{
			get { return GetMany("Elders"); }
		}
	}

	/// <summary>
	/// A second type over Dept with a relation of the same name as Dept's.
	/// </summary>
	public class Division : ActiveRecord
	{
		static Division()
		{
			// Uses the same relation name as Dept, but in ascending order. The test sees 1,2 here
			// and 2,1 on Dept, so registrations are kept per type.
			RegisteHasMany("Persons", typeof(Person), "dept_id", "id", null);
		}

		/// <summary>
		/// Points this type at the Dept table.
		/// </summary>
		public Division() : base("Dept")
		{
		}

		public IList Persons
		{
			get { return GetMany("Persons"); }
		}
	}

	public class Item : Entity
	{
	}

	/// <summary>
	/// MySQL without the batched identity and count select, as the dialects that cannot batch.
	/// </summary>
	public class UnbatchedDriver : NDO.Driver.MySqlDriver
	{
		private class UnbatchedDialect : MySqlDialect
		{
			public override bool SupportsIdentitySelectInInsert
			{
				get { return false; }
			}
		}

		/// <summary>
		/// The setter below ignores assignments, so this dialect stays in force whatever is
		/// assigned to the property.
		/// </summary>
		private Dialect dialect = new UnbatchedDialect();

		public override Dialect Dialect
		{
			get { return dialect; }
			set { }
		}
	}

	public class PersonEntity : Entity
	{
		public PersonEntity() : base("Person")
		{
		}

		public override Entity NewInstance()
		{
			return new PersonEntity();
		}
	}

	public class RecordTests
	{
		private static object[] Ids(IList records)
		{
			return records.Cast<object>().Select(r => r is ActiveRecord ? ((ActiveRecord)r)["id"] : ((Entity)r)["id"]).ToArray();
		}

		[Fact]
		public void ActiveRecordSavesLoadsFindsAndDeletes()
		{
			TestDb.Reset();
			Person fay = new Person();
			// The indexer and SetValue both set column values, and Save on a new key inserts the
			// row.
			fay["id"] = 6;
			fay.SetValue("name", "fay");
			fay["age"] = 28;
			Assert.Equal(1, fay.Save());

			Person loaded = (Person)ActiveRecord.FindById(typeof(Person), 6);
			Assert.Equal("fay", loaded["name"]);
			loaded["age"] = 29;
			Assert.Equal(1, loaded.Save());
			// FindById accepts a table name as well as a type.
			Assert.Equal(29, ((ActiveRecord)ActiveRecord.FindById("Person", 6))["age"]);

			Person byKey = new Person();
			byKey.ID = 3;
			byKey.Load();
			Assert.Equal("cid", byKey.GetValue("name"));

			Person filter = new Person();
			filter["dept_id"] = 1;
			Assert.Equal(new object[] { 1, 2 }, Ids(filter.Find()));
			// Find(1, 2) reads page 1 of two rows, which holds ids 3 and 4.
			Assert.Equal(new object[] { 3, 4 }, Ids(new Person().Find(1, 2)));
			Assert.Equal(6L, new Person().Count());
			IPaginatedPage page = new Person().ListPage(2);
			Assert.Equal(new object[] { 1, 2 }, Ids(page.Items));
			Assert.Equal(6L, page.TotalRows);
			Assert.Equal(6, new Person().GetDataTable().Rows.Count);

			// Dept 1's Persons come highest id first, as the registered order says.
			Assert.Equal(new object[] { 2, 1 }, Ids(((Dept)ActiveRecord.FindById(typeof(Dept), 1)).Persons));
			Division sales = new Division();
			sales.ID = 1;
			Assert.Equal(new object[] { 1, 2 }, Ids(sales.Persons));
			// Inspect writes the columns as HTML table cells, and InspectDirtyColumn lists changed
			// columns as "name: value".
			Assert.Contains("<b>name</b></td><td>cid</td>", byKey.Inspect());
			byKey["age"] = 41;
			Assert.Contains("age: 41", byKey.InspectDirtyColumn(false));

			Assert.Equal(1, loaded.Delete());
			Assert.Equal(1, new Person().Delete(5));
			Assert.Equal(1, ActiveRecord.DeleteById(typeof(Person), 4));
			Assert.Equal(1, ActiveRecord.DeleteById("Person", 3));
			// After 6, 5, 4 and 3 are removed, only ann and bob remain.
			Assert.Equal(2, new Person().DeleteAll());
		}

		[Fact]
		public void EntityQueryFindsLoadsAndWrites()
		{
			INDOManager db = TestDb.Reset();
			// Find<T> returns an EntityQuery that chains like Query and produces T objects.
			Assert.Equal(new object[] { 2, 1 }, Ids(db.Find<PersonEntity>().Where("dept_id", 1).Desc("id").Find()));
			Assert.Equal(new object[] { 3, 5 }, Ids(db.Find<PersonEntity>().Filter("age > @a").AddParam("a", 30).Asc("id").Find()));
			Assert.Equal("eve", db.Find<PersonEntity>().Where(Ex.GreatThan("age", 34)).Asc("age").Get()["name"]);
			Assert.Equal(40, db.Find<PersonEntity>().Max("age").GetScalar());
			DataTable sums = db.Find<PersonEntity>().Sum("Person", "age", "total").GroupBy("dept_id").Asc("dept_id").GetDataTable();
			Assert.Equal(new object[] { 35m, 55m, 40m }, sums.Rows.Cast<DataRow>().Select(r => r["total"]).ToArray());

			EntityQuery q = db.Find<PersonEntity>();
			// Load keeps the loaded entity in the query, so Update and Delete act on it without
			// naming it.
			Entity cid = q.Load(3);
			Assert.Equal("cid", cid["name"]);
			cid["name"] = "cyd";
			Assert.Equal(1, q.Update());
			Assert.Equal("cyd", db.Find<PersonEntity>().Load(3)["name"]);
			Assert.Equal(1, q.Delete());

			q = db.Find<PersonEntity>();
			// Loading a missing key still yields an entity that the query can Insert under that
			// key.
			Entity gus = q.Load(7);
			gus["name"] = "gus";
			Assert.Equal(1, q.Insert());
			Assert.Equal("gus", db.Find<PersonEntity>().Load(7)["name"]);
		}

		[Fact]
		public void ColumnsSetTwiceLoadByNameAndChildrenFilter()
		{
			TestDb.Reset();
			Person ann = (Person)ActiveRecord.FindById(typeof(Person), 1);
			ann["age"] = 31;
			// Two writes before a Save leave one pending value, and the second Save writes the
			// later change.
			ann["age"] = 32;
			Assert.Equal(1, ann.Save());
			ann["age"] = 33;
			Assert.Equal(1, ann.Save());
			Assert.Equal(33, ((ActiveRecord)ActiveRecord.FindById(typeof(Person), 1))["age"]);

			// The columns come in a different order from the table's, and loading matches them by
			// name.
			IList reordered = new Person().PopulateList(new Query("Person").Select("name", "id", "age", "dept_id", "note").Where("id", 2).GetReader());
			Assert.Equal("bob", ((Person)Assert.Single(reordered))["name"]);
			// Upper-case column names still fill the lower-case keys.
			IDataReader upper = NDOManager.Instance.CreateStatement("SELECT ID, NAME, AGE FROM Person ORDER BY id").GetReader();
			upper.Read();
			ActiveRecord first = new ActiveRecord("Person");
			first.Load(upper);
			Assert.Equal(new object[] { 1, "ann" }, new[] { first["id"], first["name"] });
			// MySQL's zero date cannot be loaded into an Item record, so loading must throw.
			IDataReader zeroDate = NDOManager.Instance.CreateStatement("SELECT 1 AS id, 'x' AS title, CAST('0000-00-00' AS DATETIME) AS made").GetReader();
			zeroDate.Read();
			Assert.ThrowsAny<Exception>(() => new ActiveRecord("Item").Load(zeroDate));
			Assert.Equal(new object[] { 3 }, Ids(((Dept)ActiveRecord.FindById(typeof(Dept), 2)).Elders));
		}

		[Fact]
		public void NewAutoIncrementKeyComesBack()
		{
			INDOManager db = TestDb.Reset();
			ActiveRecord pen = new ActiveRecord("Item");
			pen["title"] = "pen";
			pen.Save();
			// The auto-increment key is read back into id, so the next Save updates the row
			// instead of inserting a new one.
			Assert.NotEqual(0L, Convert.ToInt64(pen["id"]));
			pen["title"] = "ink";
			Assert.Equal(1, pen.Save());

			EntityQuery q = db.Find<Item>();
			Entity cup = q.Get();
			cup["title"] = "cup";
			q.Insert();
			// The entity insert gets the next key, one above pen's.
			Assert.Equal(Convert.ToInt64(pen["id"]) + 1, Convert.ToInt64(cup["id"]));
			Assert.Equal(new object[] { "ink", "cup" }, new Query("Item").Asc("id").GetDataTable().Rows.Cast<DataRow>().Select(r => r["title"]).ToArray());
		}

		[Fact]
		public void PageTotalsCountTheRestrictedRowsOnBothPaths()
		{
			TestDb.Reset();
			INDOManager unbatched = NDOManager.GetInstance(new UnbatchedDriver { ConnectionString = TestDb.ConnectionString });
			// The totals must count only the rows the restriction allows, whichever driver runs
			// the page.
			foreach (INDOManager db in new[] { NDOManager.Instance, unbatched })
			{
				ActiveRecord inDept = new ActiveRecord("Person", db);
				inDept["dept_id"] = 2;
				// Fields set on the record restrict the page. Dept 2 has cid and dan, so page 0 of
				// size 1 shows cid with a total of 2.
				IPaginatedPage page = inDept.ListPage(0, 1);
				Assert.Equal(new object[] { 3 }, Ids(page.Items));
				Assert.Equal(2L, page.TotalRows);
				ActiveRecord older = new ActiveRecord("Person", db);
				older.Query.Where("age", Op.GreaterThan, 28);
				// Criteria added through the record's Query restrict the total too: three people
				// are over 28.
				Assert.Equal(3L, older.ListPage(1, 2).TotalRows);
			}
		}

		[Fact]
		public void EntityQueryGroupsWithoutAggregates()
		{
			INDOManager db = TestDb.Reset();
			// Grouping by dept_id alone yields one entity per group, three in all.
			Assert.Equal(3, db.Find<PersonEntity>().GroupBy("dept_id").Find().Count);
		}

		[Fact]
		public void RecordRules()
		{
			TestDb.Reset();
			Person missing = new Person();
			// LoadByKey on a missing id leaves a record that Save then inserts.
			missing.LoadByKey(99);
			missing["id"] = 99;
			missing["name"] = "new";
			Assert.Equal(1, missing.Save());
			Assert.Equal("new", ((ActiveRecord)ActiveRecord.FindById(typeof(Person), 99))["name"]);

			IPaginatedPage last = new Person().ListPage(2, 2);
			// Page 2 of size 2 holds the fifth and sixth rows by id: eve and the new 99.
			Assert.Equal(new object[] { 5, 99 }, Ids(last.Items));
			Assert.Equal(6L, last.TotalRows);

			ActiveRecord view = new ActiveRecord("PersonView");
			// A view record refuses LoadByKey with this exact message and also refuses Save.
			Assert.Equal("不能对视图进行LoadByKey操作！", Assert.Throws<Exception>(() => view.LoadByKey(1)).Message);
			Assert.Throws<Exception>(() => view.Save());
			Assert.Equal(-2, new Query("PersonView").Delete());
			// FindById is refused for a type that is not a record.
			Assert.Throws<ActiveRecordException>(() => ActiveRecord.FindById(typeof(string), 1));
		}
	}
}
