/*
 * Exercises the Query builder end to end against the test database. It covers column lists,
 * aliases, joins, CASE expressions, aggregates with GROUP BY and HAVING, and each kind of
 * criterion, including the operator-overloaded Condition. It also covers inserts, updates, deletes
 * and the non-parameterised literal path. As the assertions show, ann (30) and bob (25) are in
 * dept 1 (sales), cid (40) and dan (no age) are in dept 2 (it), and eve (35) has no dept.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;

namespace NDO.Tests
{
	public class QueryTests
	{
		/// <summary>
		/// Returns one column's values in row order, so the expected arrays also fix the ordering.
		/// </summary>
		private static object[] Column(DataTable table, string column)
		{
			return table.Rows.Cast<DataRow>().Select(r => r[column]).ToArray();
		}

		[Fact]
		public void SelectsWithColumnsCriteriaJoinsAndAggregates()
		{
			INDOManager db = TestDb.Reset();
			Query q = new Query("Person", db);
			// q["name", "n"] selects name under the alias n; age over 28 leaves ann, cid and eve.
			Assert.Equal(new object[] { 1, 3, 5 }, Column(q.Select("id", q["name", "n"]).Where(Ex.GreatThan("age", 28)).Asc("id").GetDataTable(), "id"));
			Assert.Equal(5L, Convert.ToInt64(new Query("Person", db).Count("id").GetScalar()));

			q = new Query("Person", "p", db);
			// The join alias, the ON pair and the CASE expression all hang off q, and Desc on
			// p.name puts dan before cid.
			q.InnerJoin("Dept").As("d").On("p.dept_id", "d.id")
				.Select(q.Column("p", "name"), q.Column("d", "name", "dept"), q.Case("d.name").When("it").Then("tech").Else("other").End().As("kind"))
				.Where(Ex.Equals("d", "name", "it")).Desc("p.name");
			DataTable joined = q.GetDataTable();
			Assert.Equal(new object[] { "dan", "cid" }, Column(joined, "name"));
			Assert.Equal(new object[] { "tech", "tech" }, Column(joined, "kind"));
			q = new Query("Person", "p", db);
			// In the CASE on age, cid's 40 matches the When and gets "old", while dan's null age
			// falls to Else as "young".
			q.InnerJoin("Dept").As("d").On("p.dept_id", "d.id").Select(q.Column("p", "id"), q.Case("age").When(40).Then("old").Else("young").End().As("band"))
				.Where(Ex.Equals("d", "name", "it")).Asc("p.id");
			Assert.Equal(new object[] { "old", "young" }, Column(q.GetDataTable(), "band"));
			q = new Query("Person", "p", db);
			q.InnerJoin("Dept").As("d").On("p.dept_id", "d.id");
			// Count runs over the joined rows. cid is over 30 and has a dept, but eve's 35 has no
			// dept to join, so the count is 1.
			Assert.Equal(1L, q.Where(Ex.GreatThan("p", "age", 30)).Count());

			q = new Query("Person", db);
			// With eve excluded, dept 1 sums 30 + 25 = 55 and dept 2 sums only cid's 40, since
			// dan's null age adds nothing; each group counts 2.
			DataTable grouped = q.Count("Person", "id", "n").Sum("Person", "age", "total").Select("dept_id").Where(Ex.NotEquals("name", "eve")).GroupBy("dept_id").Asc("dept_id").GetDataTable();
			Assert.Equal(new object[] { 2L, 2L }, Column(grouped, "n"));
			Assert.Equal(new object[] { 55m, 40m }, Column(grouped, "total"));

			q = new Query("Dept", db);
			// _ appends the subquery as an extra column, so row[1] holds the full Person count of
			// 5.
			DataRow row = q.Select("name").Where("id", 2)._(new Query("Person", db).Count("id")).GetDataRow();
			Assert.Equal(5L, Convert.ToInt64(row[1]));
			// DISTINCT over dept_id yields 1, 2 and NULL, so three rows.
			Assert.Equal(3, new Query("Person", db).Distinct.Select("dept_id").GetDataSet().Tables[0].Rows.Count);
			Assert.Equal(2, new Query("Person", db).Where("dept_id", 1).GetDataSet().Tables[0].Rows.Count);
			Assert.Equal(2L, new Query("Person", db).Where("dept_id", 1).Count());
			// A view is queried like a table; only cid is 40 or older.
			using (IDataReader reader = new Query("PersonView", db).Where("age", Op.GreaterOrEquals, 40).GetReader())
			{
				Assert.True(reader.Read());
				Assert.Equal("cid", reader["name"]);
			}
		}

		[Fact]
		public void CriteriaOfEveryKindSelectTheirRows()
		{
			INDOManager db = TestDb.Reset();
			Func<ICriteria, object[]> ids = c => Column(new Query("Person", db).Where(c).Asc("id").GetDataTable(), "id");
			Assert.Equal(new object[] { 1, 5 }, ids(Ex.Between("age", 30, 35)));
			Assert.Equal(new object[] { 2, 4 }, ids(Ex.In("id", 2, 4)));
			// An IN over a subquery: Dept "it" has id 2, which holds cid and dan.
			Assert.Equal(new object[] { 3, 4 }, ids(Ex.In("dept_id", new Query("Dept", db).Select("id").Where("name", "it"))));
			Assert.Equal(new object[] { 1, 2 }, ids(Ex.Or("name", "ann", "bob")));
			Assert.Equal(new object[] { 2, 3 }, ids(Ex.Or("age", Op.LessThan, 26, Op.GreaterThan, 36)));
			// Not(dept_id = 1) also drops eve, because a NULL dept fails the comparison either
			// way.
			Assert.Equal(new object[] { 3, 4 }, ids(Ex.Not(Ex.Equals("dept_id", 1))));
			Assert.Equal(new object[] { 1 }, ids(Ex.Like("name", "a%")));
			Assert.Equal(new object[] { 1, 2 }, ids(Ex.In("name", "ann", "bob")));
			Assert.Equal(new object[] { 3 }, ids(Ex.In("name", "cid")));

			Query q = new Query("Person", db);
			// NewWhere starts the chain and And and Not add to it. Over 26, in dept 2 and not eve
			// leaves cid.
			Assert.Equal(new object[] { 3 }, Column(q.NewWhere("age", Op.GreaterThan, 26).And("dept_id", 2).Not(Ex.Equals("name", "eve")).GetDataTable(), "id"));

			q = new Query("Person", db);
			// Condition operators build the SQL: > and == give comparisons, and & joins them with
			// AND.
			Assert.Equal(new object[] { 1 }, Column(q.Where((q.NewCondition("age") > 28) & (q.NewCondition("dept_id") == 1)).GetDataTable(), "id"));
			q = new Query("Person", db);
			Assert.Equal(new object[] { 4 }, Column(q.Where(q.NewCondition("age").IsNull()).GetDataTable(), "id"));
			q = new Query("Person", db);
			// % writes LIKE, ! negates, and | joins with OR. "%b" matches bob, !(age != 30)
			// matches ann, and a null dept with age over 30 matches eve, giving ids 1, 2 and 5.
			Assert.Equal(new object[] { 1, 2, 5 }, Column(q.Where((q.NewCondition("name") % "%b") | !(q.NewCondition("age") != 30) | (q.NewCondition("dept_id").IsNull() & (q.NewCondition("age") > 30))).Asc("id").GetDataTable(), "id"));
			q = new Query("Person", db);
			Assert.Equal(new object[] { 1, 2 }, Column(q.Where(q.NewCondition("dept_id").In(new Query("Dept", db).Select("id").Where("name", "sales"))).Asc("id").GetDataTable(), "id"));
			q = new Query("Person", db);
			Assert.Equal(new object[] { 2, 1 }, Column(q.Where(q.NewCondition("age").Between(20, 30)).Desc("id").GetDataTable(), "id"));
			q = new Query("Person", db);
			// A Condition made by its constructor is attached to the query before it is used.
			Condition plain = new Condition("age");
			plain.Query = q;
			Assert.Equal(new object[] { 1, 5 }, Column(q.Where(plain.Between(30, 35)).Asc("id").GetDataTable(), "id"));
			q = new Query("Person", db);
			Assert.Equal(new object[] { 5 }, Column(q.Where(q.NewCondition("name").In("eve")).GetDataTable(), "id"));
			q = new Query("Person", db);
			// The raw filter keeps its own doubled quote and binds @minAge through AddParam; age
			// over 30 gives cid and eve.
			Assert.Equal(new object[] { 3, 5 }, Column(q.Filter("age > @minAge AND name <> 'o''x'").AddParam("minAge", 30).Asc("id").GetDataTable(), "id"));
		}

		[Fact]
		public void SelectListCaseAndSubqueryWriteTheirValues()
		{
			INDOManager db = TestDb.Reset();
			Query q = new Query("Person", db);
			Query inIt = new Query("Person", db).Count("id").Where("dept_id", 2);
			DataRow row = q.Select("name", q.Case("dept_id").When(1).Then("sales").Else("other").End().As("kind"), inIt).Where("id", 1).GetDataRow();
			// The row holds the plain column, the CASE label, and the subquery's count of dept 2's
			// two persons.
			Assert.Equal(new object[] { "ann", "sales", 2L }, new object[] { row[0], row[1], Convert.ToInt64(row[2]) });
		}

		[Fact]
		public void TwoCriteriaOnOneColumnAndArithmeticConditions()
		{
			INDOManager db = TestDb.Reset();
			Query q = new Query("Person", db);
			// Two bounds on one column must both hold, so 30 ≤ age < 36 gives ann and eve.
			Assert.Equal(new object[] { 1, 5 }, Column(q.NewWhere("age", Op.GreaterOrEquals, 30).And("age", Op.LessThan, 36).GetDataTable(), "id"));
			q = new Query("Person", db);
			Assert.Equal(new object[] { 1, 5 }, Column(q.Where((q.NewCondition("age") >= 30) & (q.NewCondition("age") < 36)).Asc("id").GetDataTable(), "id"));
			q = new Query("Person", db);
			// Arithmetic inside a condition: age + 5 > 38 keeps cid (45) and eve (40).
			Assert.Equal(new object[] { 3, 5 }, Column(q.Where((q.NewCondition("age") + 5) > 38).Asc("id").GetDataTable(), "id"));
			q = new Query("Person", db);
			Assert.Equal(new object[] { 1, 5 }, Column(q.NewWhere("age", Op.GreaterThan, 20).And(Ex.Between("age", 30, 35)).GetDataTable(), "id"));
			q = new Query("Person", db);
			Assert.Equal(new object[] { 1, 5 }, Column(q.Where((q.NewCondition("age") > 20) & q.NewCondition("age").Between(30, 35)).Asc("id").GetDataTable(), "id"));
		}

		[Fact]
		public void ReusedQueryStartsClean()
		{
			INDOManager db = TestDb.Reset();
			Person rec = new Person();
			// A record offers NewCondition itself; age over 34 finds cid and eve.
			Assert.Equal(2, rec.NewCondition("age").GT(34).GetDataTable().Rows.Count);
			Assert.Equal(5L, rec.Count());
			Query q = new Query("Person", db);
			// Each run starts clean: after GROUP BY and DISTINCT, a plain select of dept_id again
			// returns all five rows.
			Assert.Equal(3, q.Select("dept_id").GroupBy("dept_id").GetDataTable().Rows.Count);
			Assert.Equal(3, q.Distinct.Select("dept_id").GetDataTable().Rows.Count);
			Assert.Equal(5, q.Select("dept_id").GetDataTable().Rows.Count);
		}

		[Fact]
		public void ClonesKeepAddedCriteriaAndHavingFiltersGroups()
		{
			INDOManager db = TestDb.Reset();
			Query q = new Query("Person", db);
			Where w = q.NewWhere("dept_id", 2).And("age", Op.GreaterThan, 30);
			// The clone keeps the And criterion, so only cid, in dept 2 and over 30, remains.
			Assert.Equal(new object[] { 3 }, Column(((Where)w.Clone()).GetDataTable(), "id"));
			Having h = new Having(q, Ex.Equals("dept_id", 2));
			h.And("age", Op.GreaterThan, 30);
			// The clone of the Having is expected to hold exactly one criterion.
			Assert.Single(((Having)h.Clone()).Criterias);

			q = new Query("Person", db);
			// With ann excluded, dept 1 has n = 1, dept 2 has 2, and eve's NULL group has 1, so
			// HAVING n > 1 keeps dept 2.
			DataTable groups = q.Count("Person", "id", "n").Select("dept_id").Where(Ex.NotEquals("name", "ann")).GroupBy("dept_id").Having(Ex.GreatThan("n", 1)).GetDataTable();
			Assert.Equal(new object[] { 2 }, Column(groups, "dept_id"));
		}

		[Fact]
		public void InsertsUpdatesAndDeletes()
		{
			INDOManager db = TestDb.Reset();
			Assert.Equal(1, new Query("Dept", db).Columns("id", "name").Values(3, "hr").Insert());
			// Without a column list, the values bind by table column position, as Values does: 4
			// goes to id and "ops" to name.
			Assert.Equal(1, new Query("Dept", db).Values(4, "ops").Insert());
			// An INSERT from a SELECT: eve's id 5 and name become a Dept row.
			Assert.Equal(1, new Query("Dept", db).Select(new Query("Person", db).Select("id", "name").Where("id", 5)).Insert());
			Assert.Equal(new object[] { "sales", "it", "hr", "ops", "eve" }, Column(new Query("Dept", db).Asc("id").GetDataTable(), "name"));

			// Set chains the column assignments; dept 2 holds cid and dan.
			Assert.Equal(2, new Query("Person", db).Set("age", 50).Set("note", "moved").Where("dept_id", 2).Update());
			// Only bob is under 30. Delete(5) then removes eve by key, leaving ids 1, 3 and 4.
			Assert.Equal(1, new Query("Person", db).Where(Ex.LessThan("age", 30)).Delete());
			Assert.Equal(1, new Query("Person", db).Delete(5));
			Assert.Equal(new object[] { 3, 4 }, Column(new Query("Person", db).Where("note", "moved").Asc("id").GetDataTable(), "id"));
			Assert.Equal(3, new Query("Person", db).DeleteAll());
			Assert.Equal(0L, new Query("Person", db).Count());
		}

		[Fact]
		public void FilterWinsOverWhereAndCondition()
		{
			INDOManager db = TestDb.Reset();
			Query q = new Query("Person", db);
			// The Filter text is expected to win over both Where calls, giving id 3.
			q.Where(q.NewCondition("id") == 1).Where("id", 2).Filter("id = @wanted").AddParam("wanted", 3);
			Assert.Equal(new object[] { 3 }, Column(q.GetDataTable(), "id"));
			q = new Query("Person", db);
			q.Where(q.NewCondition("age") == 30).Where("id", 2);
			// A second Where replaces the first. ANDed with age = 30, no row would match, yet id 2
			// comes back.
			Assert.Equal(new object[] { 2 }, Column(q.GetDataTable(), "id"));
		}

		[Fact]
		public void SetTwiceReplacesAndUnknownColumnsAreRefused()
		{
			INDOManager db = TestDb.Reset();
			// A second Set on a column replaces the first value, so "y" is written.
			Query q = new Query("Person", db).Set("name", "x").Set("name", "y");
			Assert.Equal(1, q.Where("name", "ann").Update());
			Assert.Equal(1L, new Query("Person", db).Where("name", "y").Count());
			// An unknown column is refused at Set time.
			Assert.Throws<ActiveRecordException>(() => new Query("Person", db).Set("nope", 1));
		}

		[Fact]
		public void LiteralQueriesQuoteAndEscapeValues()
		{
			INDOManager db = TestDb.Reset();
			Query q = new Query("Dept", db);
			q.IsParamQuery = false;
			// Without parameters, Values.Literal writes the value quoted, with its quote doubled.
			Assert.Contains("'o''neil'", q.Values(3, "o'neil").GenerateInsertSql());
			q.Insert();
			q = new Query("Dept", db);
			q.IsParamQuery = false;
			Assert.Equal(1, q.Set("name", "it's").Where("name", "o'neil").Update());
			q = new Query("Person", db);
			q.IsParamQuery = false;
			Assert.Equal(new object[] { 1, 5 }, Column(q.Where(Ex.Between("age", 30, 35)).Asc("id").GetDataTable(), "id"));
			q = new Query("Dept", db);
			q.IsParamQuery = false;
			Assert.Equal(new object[] { 3 }, Column(q.Where(Ex.In("name", new object[] { "it's", "none" })).GetDataTable(), "id"));
			q = new Query("Person", db);
			q.IsParamQuery = false;
			Assert.Equal(new object[] { 3 }, Column(q.Where(q.NewCondition("name") == "cid").GetDataTable(), "id"));
			q = new Query("Person", db);
			q.IsParamQuery = false;
			Assert.Equal(new object[] { 2, 3 }, Column(q.Where(q.NewCondition("name").Between("b", "cz")).Asc("id").GetDataTable(), "id"));
			q = new Query("Person", db);
			q.IsParamQuery = false;
			Assert.Equal(new object[] { 1, 5 }, Column(q.Where(q.NewCondition("name").In("ann", "eve")).Asc("id").GetDataTable(), "id"));

			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Under a comma-decimal culture, the literal 34.5 must still be written with a point;
			// cid and eve qualify.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				q = new Query("Person", db);
				q.IsParamQuery = false;
				Assert.Equal(new object[] { 3, 5 }, Column(q.Where(Ex.GreatThan("age", 34.5)).Asc("id").GetDataTable(), "id"));
				q = new Query("Person", db);
				// The parameterised path is checked under the same culture, through age + 0.5 >
				// 35.
				Assert.Equal(new object[] { 3, 5 }, Column(q.Where((q.NewCondition("age") + 0.5) > 35).Asc("id").GetDataTable(), "id"));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ConditionFromAnotherQueryCarriesItsParameters()
		{
			INDOManager db = TestDb.Reset();
			Query other = new Query("Person", db);
			// The condition is built on another query, so its bound value must travel with it into
			// q.
			Condition con = other.NewCondition("age") > 30;
			Query q = new Query("Person", db);
			Assert.Equal(new object[] { 3, 5 }, Column(q.Where(con).Asc("id").GetDataTable(), "id"));
		}

		[Fact]
		public void BadNamesAndJoinsAreRefused()
		{
			INDOManager db = TestDb.Reset();
			// A blank table name and an unknown table are both refused when the query is built.
			Assert.Throws<ArgumentNullException>(() => new Query(" ", db));
			Assert.Throws<NotFoundException>(() => new Query("Nope", db));
			Query q = new Query("Person", db);
			q.InnerJoin("Dept");
			// A join without On is refused only when its SQL is generated.
			Assert.Throws<FormatException>(() => q.GetDataTable());
		}
	}
}
