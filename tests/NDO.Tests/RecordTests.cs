using System;
using System.Collections;
using System.Data;
using System.Linq;
using Xunit;

namespace NDO.Tests
{
	public class Person : ActiveRecord
	{
		protected override ActiveRecord NewInstance()
		{
			return new Person();
		}
	}

	public class Dept : ActiveRecord
	{
		static Dept()
		{
			RegisteHasMany("Persons", typeof(Person), "dept_id", "id DESC", null);
		}

		public IList Persons
		{
			get { return GetMany("Persons"); }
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
			fay["id"] = 6;
			fay.SetValue("name", "fay");
			fay["age"] = 28;
			Assert.Equal(1, fay.Save());

			Person loaded = (Person)ActiveRecord.FindById(typeof(Person), 6);
			Assert.Equal("fay", loaded["name"]);
			loaded["age"] = 29;
			Assert.Equal(1, loaded.Save());
			Assert.Equal(29, ((ActiveRecord)ActiveRecord.FindById("Person", 6))["age"]);

			Person byKey = new Person();
			byKey.ID = 3;
			byKey.Load();
			Assert.Equal("cid", byKey.GetValue("name"));

			Person filter = new Person();
			filter["dept_id"] = 1;
			Assert.Equal(new object[] { 1, 2 }, Ids(filter.Find()));
			Assert.Equal(new object[] { 3, 4 }, Ids(new Person().Find(1, 2)));
			Assert.Equal(6L, new Person().Count());
			IPaginatedPage page = new Person().ListPage(2);
			Assert.Equal(new object[] { 1, 2 }, Ids(page.Items));
			Assert.Equal(6L, page.TotalRows);
			Assert.Equal(6, new Person().GetDataTable().Rows.Count);

			Assert.Equal(new object[] { 2, 1 }, Ids(((Dept)ActiveRecord.FindById(typeof(Dept), 1)).Persons));
			Assert.Contains("<b>name</b></td><td>cid</td>", byKey.Inspect());
			byKey["age"] = 41;
			Assert.Contains("age: 41", byKey.InspectDirtyColumn(false));

			Assert.Equal(1, loaded.Delete());
			Assert.Equal(1, new Person().Delete(5));
			Assert.Equal(1, ActiveRecord.DeleteById(typeof(Person), 4));
			Assert.Equal(1, ActiveRecord.DeleteById("Person", 3));
			Assert.Equal(2, new Person().DeleteAll());
		}

		[Fact]
		public void EntityQueryFindsLoadsAndWrites()
		{
			INDOManager db = TestDb.Reset();
			Assert.Equal(new object[] { 2, 1 }, Ids(db.Find<PersonEntity>().Where("dept_id", 1).Desc("id").Find()));
			Assert.Equal(new object[] { 3, 5 }, Ids(db.Find<PersonEntity>().Filter("age > @a").AddParam("a", 30).Asc("id").Find()));
			Assert.Equal("eve", db.Find<PersonEntity>().Where(Ex.GreatThan("age", 34)).Asc("age").Get()["name"]);
			Assert.Equal(40, db.Find<PersonEntity>().Max("age").GetScalar());
			DataTable sums = db.Find<PersonEntity>().Sum("Person", "age", "total").GroupBy("dept_id").Asc("dept_id").GetDataTable();
			Assert.Equal(new object[] { 35m, 55m, 40m }, sums.Rows.Cast<DataRow>().Select(r => r["total"]).ToArray());

			EntityQuery q = db.Find<PersonEntity>();
			Entity cid = q.Load(3);
			Assert.Equal("cid", cid["name"]);
			cid["name"] = "cyd";
			Assert.Equal(1, q.Update());
			Assert.Equal("cyd", db.Find<PersonEntity>().Load(3)["name"]);
			Assert.Equal(1, q.Delete());

			q = db.Find<PersonEntity>();
			Entity gus = q.Load(7);
			gus["name"] = "gus";
			Assert.Equal(1, q.Insert());
			Assert.Equal("gus", db.Find<PersonEntity>().Load(7)["name"]);
		}

		[Fact]
		public void RecordRules()
		{
			TestDb.Reset();
			Person missing = new Person();
			missing.LoadByKey(99);
			missing["id"] = 99;
			missing["name"] = "new";
			Assert.Equal(1, missing.Save());
			Assert.Equal("new", ((ActiveRecord)ActiveRecord.FindById(typeof(Person), 99))["name"]);

			IPaginatedPage last = new Person().ListPage(2, 2);
			Assert.Equal(new object[] { 5, 99 }, Ids(last.Items));
			Assert.Equal(6L, last.TotalRows);

			ActiveRecord view = new ActiveRecord("PersonView");
			Assert.Equal("不能对视图进行LoadByKey操作！", Assert.Throws<Exception>(() => view.LoadByKey(1)).Message);
			Assert.Throws<Exception>(() => view.Save());
			Assert.Equal(-2, new Query("PersonView").Delete());
			Assert.Throws<ActiveRecordException>(() => ActiveRecord.FindById(typeof(string), 1));
		}
	}
}
