/*
 * Runs statements from the shared manager against the rows TestDb.Reset inserts, covering each way
 * of reading results, both parameter forms, filling caller-owned data sets, and how transactions,
 * AutoClose and reader closing decide when the connection stays open. Each test resets the rows,
 * so counts such as five people are fixed.
 */
using System;
using System.Collections;
using System.Data;
using Xunit;

namespace NDO.Tests
{
	public class StatementTests
	{
		[Fact]
		public void StatementRunsParameterisedSqlOnMariaDb()
		{
			INDOManager db = TestDb.Reset();
			string sql = "SELECT id, name FROM Person WHERE age > @age ORDER BY id";

			// Parameter names are passed without the @ used in the SQL. Ages over 28 are ann 30,
			// cid 40 and eve 35, so three rows come back with ann, id 1, first.
			using (IDataReader reader = db.CreateStatement(sql).MakeInParam("age", 28).GetReader())
			{
				Assert.True(reader.Read());
				Assert.Equal("ann", reader["name"]);
			}
			Assert.Equal(3L, Convert.ToInt64(db.CreateStatement("SELECT COUNT(*) FROM Person WHERE age > @age").MakeInParam("age", 28).GetScalar()));
			Assert.Equal(3, db.CreateStatement(sql).MakeInParam("age", 28).GetDataTable().Rows.Count);
			Assert.Equal(3, db.CreateStatement(sql).MakeInParam("age", 28).GetDataSet().Tables[0].Rows.Count);
			// Starting at row 1 and taking one skips ann and returns only cid, in a table named p.
			DataSet range = db.CreateStatement(sql).MakeInParam("age", 28).GetDataSet("p", 1, 1);
			Assert.Equal("cid", ((DataRow)Assert.Single(range.Tables["p"].Rows))["name"]);
			Assert.Equal("ann", db.CreateStatement(sql).MakeInParam("age", 28).GetDataRow()["name"]);
			Assert.Equal(3, db.CreateStatement(sql).MakeInParam("age", 28).GetDataView().Count);
			// Update returns the affected row count: dept 1 holds ann and bob.
			Assert.Equal(2, db.CreateStatement("UPDATE Person SET note = @note WHERE dept_id = @dept").MakeInParam("note", "x").MakeInParam("dept", 1).Update());
		}

		[Fact]
		public void ParametersComeAsDictionaryOrNdoParameters()
		{
			INDOManager db = TestDb.Reset();
			Hashtable ages = new Hashtable();
			ages["age"] = 30;
			Assert.Equal(3, db.CreateStatement("SELECT * FROM Person WHERE age >= @age").GetDataTableByParams(ages).Rows.Count);
			NDOParameter[] ps = { new NDOParameter("name", "zed", DbType.String, 50, ParameterDirection.Input) };
			Assert.True(db.CreateStatement("UPDATE Person SET name = @name WHERE id = 1").NonQueryBool(ps));
			Assert.False(db.CreateStatement("UPDATE Person SET name = @name WHERE id = 99").NonQueryBool(ps));
			Assert.Equal("zed", db.CreateStatement("SELECT name FROM Person WHERE id = @id").MakeParam("id", 1, DbType.Int32, 4, ParameterDirection.Input).GetScalar());
		}

		[Fact]
		public void FillsTheCallersDataSetAndTable()
		{
			INDOManager db = TestDb.Reset();
			DataSet ds = new DataSet();
			// A table name absent from the caller's DataSet is not created; rows arrive only after
			// the caller adds the table.
			db.CreateStatement("SELECT * FROM Person").FillDataSet(ds, "p");
			Assert.Null(ds.Tables["p"]);
			ds.Tables.Add("p");
			db.CreateStatement("SELECT * FROM Person").FillDataSet(ds, "p");
			Assert.Equal(5, ds.Tables["p"].Rows.Count);
			DataTable tb = new DataTable();
			db.CreateStatement("SELECT * FROM Dept").FillDataTable(tb);
			Assert.Equal(2, tb.Rows.Count);
		}

		[Fact]
		public void TransactionOutlivesItsStatementsUntilCommitOrRollback()
		{
			INDOManager db = TestDb.Reset();
			// Inside the transaction the first delete is visible to later statements and the
			// connection stays open; Rollback restores all five rows and closes it.
			db.BeginTransaction();
			db.CreateStatement("DELETE FROM Person WHERE id = 5").Update();
			Assert.Equal(4, db.CreateStatement("SELECT id FROM Person").ForList(typeof(PersonRow)).Count);
			db.CreateStatement("DELETE FROM Person WHERE id = 4").Update();
			Assert.True(db.IsOpen());
			db.Rollback();
			Assert.False(db.IsOpen());
			Assert.Equal(5L, Convert.ToInt64(db.CreateStatement("SELECT COUNT(*) FROM Person").GetScalar()));

			IStatement stmt = db.CreateStatement("DELETE FROM Person WHERE id = 5");
			// AutoTrans starts a transaction that stays on the manager after Update, so the next
			// delete joins it and Commit removes both, leaving three.
			stmt.AutoTrans = true;
			stmt.Update();
			Assert.NotNull(db.Transaction);
			db.CreateStatement("DELETE FROM Person WHERE id = 4").Update();
			db.Commit();
			Assert.False(db.IsOpen());
			Assert.Equal(3L, Convert.ToInt64(NDOManager.Instance.CreateStatement("SELECT COUNT(*) FROM Person").GetScalar()));

			db.AutoClose = false;
			db.BeginTransaction();
			db.CreateStatement("DELETE FROM Person WHERE id = 3").Update();
			// Disposing without Commit drops the pending delete of id 3, so the count stays three.
			db.Dispose();
			Assert.Equal(3L, Convert.ToInt64(NDOManager.Instance.CreateStatement("SELECT COUNT(*) FROM Person").GetScalar()));
		}

		[Fact]
		public void ObjectsFromSqlCloseTheirReaderWithAutoCloseOff()
		{
			INDOManager db = TestDb.Reset();
			// With AutoClose off the connection stays open, so each object-mapping call must close
			// its own reader before the later GetScalar can run. PersonsOlder with minimum age 34
			// yields cid and eve.
			db.AutoClose = false;
			Assert.Equal(5, db.CreateStatement("SELECT id FROM Person").ForList(typeof(PersonRow)).Count);
			Assert.NotNull(db.CreateStatement("SELECT id FROM Person WHERE id = 1").ForEntity(typeof(PersonRow)));
			db.CreateStatement("SELECT id FROM Person").FillList(new ArrayList(), typeof(PersonRow));
			Assert.Equal(2, new NDO.Impl.Procedure(db, "PersonsOlder").ForList(typeof(PersonRow), 34, null).Count);
			Assert.Equal(5L, Convert.ToInt64(db.CreateStatement("SELECT COUNT(*) FROM Person").GetScalar()));
			Assert.True(db.IsOpen());
			db.Close();
		}

		[Fact]
		public void AutoCloseClosesTheConnectionAfterEachRun()
		{
			INDOManager db = TestDb.Reset();
			db.CreateStatement("SELECT 1").GetScalar();
			Assert.False(db.IsOpen());
			// An open reader keeps the connection open even under AutoClose; CloseReader closes
			// both and sets the caller's variable to null.
			IDataReader reader = db.CreateStatement("SELECT * FROM Person").GetReader();
			Assert.True(db.IsOpen());
			db.CloseReader(ref reader);
			Assert.Null(reader);
			Assert.False(db.IsOpen());

			db.AutoClose = false;
			db.CreateStatement("SELECT 1").GetScalar();
			Assert.True(db.IsOpen());
			db.Close();
			Assert.False(db.IsOpen());
		}

		[Fact]
		public void ParameterCacheServesRepeatedStatements()
		{
			INDOManager db = TestDb.Reset();
			// Repeating the SQL with a new value must return bob, so a cached parameter set cannot
			// keep the earlier value.
			db.IsEnableParamCache = true;
			string sql = "SELECT name FROM Person WHERE id = @id";
			Assert.Equal("ann", db.CreateStatement(sql).MakeInParam("id", 1).GetScalar());
			Assert.Equal("bob", db.CreateStatement(sql).MakeInParam("id", 2).GetScalar());
		}

		[Fact]
		public void EmptyCommandTextIsRefused()
		{
			INDOManager db = TestDb.Reset();
			// Empty text is refused at creation; a statement made without text fails once a
			// parameter is added or it is run.
			Assert.Throws<ArgumentException>(() => db.CreateStatement(""));
			Assert.Throws<ArgumentException>(() => db.CreateStatement().MakeInParam("id", 1));
			Assert.Throws<ArgumentException>(() => db.CreateStatement().GetScalar());
		}
	}
}
