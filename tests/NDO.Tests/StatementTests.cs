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

			using (IDataReader reader = db.CreateStatement(sql).MakeInParam("age", 28).GetReader())
			{
				Assert.True(reader.Read());
				Assert.Equal("ann", reader["name"]);
			}
			Assert.Equal(3L, Convert.ToInt64(db.CreateStatement("SELECT COUNT(*) FROM Person WHERE age > @age").MakeInParam("age", 28).GetScalar()));
			Assert.Equal(3, db.CreateStatement(sql).MakeInParam("age", 28).GetDataTable().Rows.Count);
			Assert.Equal(3, db.CreateStatement(sql).MakeInParam("age", 28).GetDataSet().Tables[0].Rows.Count);
			DataSet range = db.CreateStatement(sql).MakeInParam("age", 28).GetDataSet("p", 1, 1);
			Assert.Equal("cid", ((DataRow)Assert.Single(range.Tables["p"].Rows))["name"]);
			Assert.Equal("ann", db.CreateStatement(sql).MakeInParam("age", 28).GetDataRow()["name"]);
			Assert.Equal(3, db.CreateStatement(sql).MakeInParam("age", 28).GetDataView().Count);
			Assert.Equal(2, db.CreateStatement("UPDATE Person SET note = @note WHERE dept_id = @dept").MakeInParam("note", "x").MakeInParam("dept", 1).Update());
		}
	}
}
