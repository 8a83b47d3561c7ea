/*
 * Checks how each database driver names, quotes and builds parameters, how dialects write paging,
 * identity and quoted-name SQL, and how they map column types to DbType. It also checks how the
 * OLE DB drivers filter schema rows. Most tests build drivers and dialects directly and compare
 * strings, so they need no database. The Oracle paging test alone runs its SQL, against MariaDB
 * switched into Oracle mode. Two nested probe classes subclass OLE DB drivers so they can call the
 * drivers' protected schema helpers with hand-made rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using NDO.Driver;
using Xunit;

namespace NDO.Tests
{
	public class DialectTests
	{
		/// <summary>
		/// Exposes the Oracle OLE DB driver's protected restriction-filling and column-loading
		/// steps, so the catalogue test can feed them a chosen connection string and a fake schema
		/// row.
		/// </summary>
		private class OwnerProbe : OracleOledbDriver
		{
			public string[] Filter()
			{
				// PrepareFilter fills this four-slot array in place, and the test reads the owner
				// back from slot 1.
				string[] filter = new string[4];
				PrepareFilter(filter);
				return filter;
			}

			public BaseColumnSchema Column(ushort precision)
			{
				DataTable table = new DataTable();
				table.Columns.Add("NUMERIC_PRECISION", typeof(ushort));
				foreach (string name in new[] { "COLUMN_NAME", "DATA_TYPE", "ORDINAL_POSITION", "IS_NULLABLE", "NUMERIC_SCALE", "DESCRIPTION" })
				{
					table.Columns.Add(name);
				}
				// The values follow the order in which the columns were added above: precision
				// first, then name, OLE DB type code, ordinal, nullability, scale and description.
				DataRow row = table.Rows.Add(precision, "id", (int)OleDbType.Numeric, 1, "false", 0, null);
				BaseColumnSchema col = new BaseColumnSchema();
				LoadColumn(row, col);
				return col;
			}
		}

		/// <summary>
		/// Runs the SQL OLE DB driver's procedure check on a one-column row. It returns the name as
		/// the check leaves it, or null when the row is rejected.
		/// </summary>
		private class ProcedureNameProbe : SqlOledbDriver
		{
			public string Check(string name)
			{
				DataTable table = new DataTable();
				table.Columns.Add("PROCEDURE_NAME");
				DataRow row = table.Rows.Add(name);
				// The cell is read back after the check because the check may rewrite it; the test
				// expects "Proc1;1" to come back as "Proc1".
				return IsCheckPass(row) ? (string)row["PROCEDURE_NAME"] : null;
			}
		}

		/// <summary>
		/// Each row gives four expected strings: the name put on a parameter object, the
		/// placeholder written into SQL, the named form, and the quoted identifier, where null
		/// skips the quote check. OLE DB and ODBC drivers write "?" because their placeholders are
		/// positional.
		/// </summary>
		[Theory]
		[InlineData(typeof(SqlClientDriver), typeof(SqlParameter), "@id", "@id", "@id", "[id]")]
		[InlineData(typeof(OracleClientDriver), typeof(OracleParameter), ":id", ":id", ":id", "\"id\"")]
		[InlineData(typeof(OracleOledbDriver), typeof(OleDbParameter), ":id", ":id", "?", "\"id\"")]
		[InlineData(typeof(SqlOledbDriver), typeof(OleDbParameter), "id", "?", "?", "[id]")]
		[InlineData(typeof(JetDriver), typeof(OleDbParameter), "@id", "@id", "?", "[id]")]
		[InlineData(typeof(OledbDriver), typeof(OleDbParameter), "id", "?", "?", null)]
		[InlineData(typeof(OdbcDriver), typeof(OdbcParameter), "id", "?", "?", null)]
		[InlineData(typeof(MySqlDriver), null, "@id", "@id", "@id", "`id`")]
		public void DriversNameTheirParameters(Type driverType, Type parameterType, string inParameter, string inSql, string named, string quoted)
		{
			DBDriver driver = (DBDriver)Activator.CreateInstance(driverType);
			Assert.Equal(inParameter, driver.FormatParameter("id"));
			Assert.Equal(inSql, driver.FormatParameterForSql("id"));
			Assert.Equal(named, driver.GetNamedParameter("id"));
			if (quoted != null)
			{
				Assert.Equal(quoted, driver.Quote("id"));
			}
			if (parameterType == typeof(OleDbParameter))
			{
				// Mono's System.Data.OleDb creates no objects.
				return;
			}

			// The parameter object carries the inParameter form, not the SQL placeholder, so "?"
			// drivers still name the object "id".
			IDbDataParameter p = driver.CreateParameter("id", 5);
			if (parameterType != null)
			{
				Assert.IsType(parameterType, p);
			}
			Assert.Equal(inParameter, p.ParameterName);
			Assert.Equal(5, p.Value);
			p = driver.CreateParameter("id", DbType.Int64, 8, ParameterDirection.Output);
			Assert.Equal(new object[] { DbType.Int64, 8, ParameterDirection.Output }, new object[] { p.DbType, p.Size, p.Direction });
			// Setting null is expected to store DBNull.Value, the value ADO.NET providers use for
			// SQL NULL.
			driver.SetParameterValue(p, null);
			Assert.Equal(DBNull.Value, p.Value);
			// A driver with no named form leaves the name as it is.
			Assert.Equal(named == "?" ? inParameter : named, p.ParameterName);

			IDbCommand cmd = driver.CreateCommand();
			cmd.Parameters.Add(driver.CreateParameter("id", 1));
			// GetParameter matches by the bare name and returns null, rather than throwing, when
			// no parameter matches.
			Assert.Same(cmd.Parameters[0], driver.GetParameter(cmd, "id"));
			Assert.Null(driver.GetParameter(cmd, "other"));
		}

		[Fact]
		public void DialectsWritePagingAndIdentitySql()
		{
			Dialect sql = new MsSql2000Dialect();
			// Page numbers start at zero. For page 2 of size 10 ascending, SQL Server 2000 takes
			// the TOP 20 (page × size) keys, finds their MAX and selects the next TOP 10 above it.
			// Descending order uses MIN and "<" instead, and page 0 is a plain TOP query.
			Assert.Equal("SELECT TOP 10 * FROM t ORDER BY id ASC", sql.GenerateSqlForPageByTableName("t", 0, 10, "id", "ASC"));
			Assert.Equal("SELECT TOP 10 *  FROM t WHERE id > (SELECT MAX(id) FROM ( SELECT TOP 20 id FROM t ORDER BY id ASC) AS TMP) ORDER BY id ASC", sql.GenerateSqlForPageByTableName("t", 2, 10, "id", "ASC"));
			Assert.Equal("SELECT TOP 5 * FROM ( SELECT a FROM t ) AS TMP ORDER BY id DESC", sql.GenerateSqlForPageBySql("SELECT a FROM t", 0, 5, "id", "DESC"));
			Assert.Contains("SELECT TOP 5 TMP2.id FROM ( SELECT a FROM t ) AS TMP2", sql.GenerateSqlForPageBySql("SELECT a FROM t", 1, 5, "id", "ASC"));
			Assert.Equal("SELECT TOP 10 *  FROM t WHERE id < (SELECT MIN(id) FROM ( SELECT TOP 20 id FROM t ORDER BY id DESC) AS TMP) ORDER BY id DESC", sql.GenerateSqlForPageByTableName("t", 2, 10, "id", "DESC"));
			Assert.True(sql.SupportsIdentitySelectInInsert);
			Assert.Equal("select CAST( SCOPE_IDENTITY() AS BIGINT)", sql.IdentitySelectString);

			Dialect access = new MsAccessDialect();
			// Access shares the TOP form for the first page, but it cannot select the identity in
			// the insert batch and reads @@identity separately.
			Assert.Equal("SELECT TOP 10 * FROM t ORDER BY id ASC", access.GenerateSqlForPageByTableName("t", 0, 10, "id", "ASC"));
			Assert.Contains("SELECT TOP 10 id FROM t ORDER BY id ASC", access.GenerateSqlForPageByTableName("t", 1, 10, "id", "ASC"));
			Assert.Contains("WHERE TMP.id < (SELECT MIN(TMP3.id)", access.GenerateSqlForPageBySql("SELECT a FROM t", 1, 5, "id", "DESC"));
			Assert.False(access.SupportsIdentitySelectInInsert);
			Assert.Equal("select @@identity", access.IdentitySelectString);

			// The Oracle dialect is expected to throw when asked for an identity select.
			Assert.Throws<Exception>(() => new OracleDialect().IdentitySelectString);

			Dialect mysql = new MySqlDialect();
			// MySQL writes "LIMIT offset, count" with offset = page × size, so page 2 of 10 gives
			// "LIMIT 20, 10".
			Assert.Equal("SELECT *  FROM t ORDER BY id ASC LIMIT 0, 10", mysql.GenerateSqlForPageByTableName("t", 0, 10, "id", "ASC"));
			Assert.Equal("SELECT *  FROM ( SELECT a FROM t ) AS TMP ORDER BY id DESC LIMIT 20, 10", mysql.GenerateSqlForPageBySql("SELECT a FROM t", 2, 10, "id", "DESC"));
			// A dialect that overrides nothing is expected to refuse paging over SQL with
			// NotSupportedException.
			Assert.Throws<NotSupportedException>(() => new BaseDialect().GenerateSqlForPageBySql("x", 0, 1, "id", "ASC"));
		}

		/// <summary>
		/// An empty subclass, used to reach the base Dialect behaviour.
		/// </summary>
		private class BaseDialect : Dialect
		{
		}

		[Fact]
		public void OraclePagesAreOrderedBeforeROWNUMCutsThem()
		{
			// MariaDB's Oracle mode applies ROWNUM as Oracle does; its own pool keeps the mode away
			// from the other tests.
			TestDb.Reset();
			INDOManager db = NDOManager.GetInstance(DBDriver.GetInstance("mysql", TestDb.ConnectionString + ";Pooling=false"));
			// AutoClose is off so that one connection stays open and the SET below applies to the
			// paging queries that follow.
			db.AutoClose = false;
			db.CreateStatement("SET sql_mode = ORACLE").Update();
			Dialect oracle = new OracleDialect();
			// Pages of two rows, by id descending. With ids 1 to 5, page 0 must be 5,4 and page 1
			// must be 3,2, which holds only if the rows are sorted before ROWNUM cuts them.
			Func<int, object[]> page = i => db.CreateStatement(oracle.GenerateSqlForPageBySql("SELECT id, name FROM Person", i, 2, "id", "DESC")).GetDataTable()
				.Rows.Cast<DataRow>().Select(r => r["id"]).ToArray();
			Assert.Equal(new object[] { 5, 4 }, page(0));
			Assert.Equal(new object[] { 3, 2 }, page(1));
			db.Dispose();
		}

		[Fact]
		public void NamesWithQuoteCharactersAreDoubled()
		{
			Dialect sql = new MsSql2000Dialect();
			// A bracket inside the name is doubled. "[x]", already quoted, comes back unchanged,
			// and IsQuoted needs a bracket at both ends.
			Assert.Equal("[a]]b]", sql.Quote("a]b"));
			Assert.Equal("[a[[b]", sql.Quote("a[b"));
			Assert.Equal("[x]", sql.Quote("[x]"));
			Assert.Equal("a]b", sql.UnQuote("[a]]b]"));
			Assert.Equal("plain", sql.UnQuote("plain"));
			Assert.True(sql.IsQuoted("[x]"));
			Assert.False(sql.IsQuoted("x]"));
			Assert.Equal("`a``b`", new MySqlDialect().Quote("a`b"));
			Assert.Equal("\"a\"\"b\"", new OracleDialect().Quote("a\"b"));
			Assert.Equal("a\"b", new OracleDialect().UnQuote("\"a\"\"b\""));
		}

		/// <summary>
		/// For Oracle NUMBER with scale 0, the precision picks the width: 1 gives Boolean, 3 Byte,
		/// 5 Int16, 10 Int32, and 19 or 20 Int64, with Length taking the precision. At precision
		/// 19, scale 1 gives Currency and scale 2 gives Decimal.
		/// </summary>
		[Theory]
		[InlineData(typeof(MsSql2000Dialect), "VARCHAR", 0, 0, DbType.AnsiString, 0)]
		[InlineData(typeof(MsSql2000Dialect), "MONEY", 0, 0, DbType.Currency, 0)]
		[InlineData(typeof(MsSql2000Dialect), "XML", 0, 0, DbType.String, 0)]
		[InlineData(typeof(MsSql2000Dialect), "FLOAT", 0, 0, DbType.Double, 0)]
		[InlineData(typeof(MsSql2000Dialect), "TIMESTAMP", 0, 0, DbType.Binary, 0)]
		[InlineData(typeof(OracleDialect), "TIMESTAMP(6)", 0, 0, DbType.DateTime, 0)]
		[InlineData(typeof(OracleDialect), "LONG RAW", 0, 0, DbType.Binary, 0)]
		[InlineData(typeof(OracleDialect), "NUMBER", 1, 0, DbType.Boolean, 1)]
		[InlineData(typeof(OracleDialect), "NUMBER", 3, 0, DbType.Byte, 3)]
		[InlineData(typeof(OracleDialect), "NUMBER", 5, 0, DbType.Int16, 5)]
		[InlineData(typeof(OracleDialect), "NUMBER", 10, 0, DbType.Int32, 10)]
		[InlineData(typeof(OracleDialect), "NUMBER", 20, 0, DbType.Int64, 20)]
		[InlineData(typeof(OracleDialect), "NUMBER", 19, 1, DbType.Currency, 19)]
		[InlineData(typeof(OracleDialect), "NUMBER", 19, 0, DbType.Int64, 19)]
		[InlineData(typeof(OracleDialect), "NUMBER", 19, 2, DbType.Decimal, 19)]
		[InlineData(typeof(OracleDialect), "NUMBER", 8, 2, DbType.Decimal, 8)]
		[InlineData(typeof(OracleDialect), "CHAR", 0, 0, DbType.AnsiStringFixedLength, 0)]
		[InlineData(typeof(OracleDialect), "DATE", 0, 0, DbType.DateTime, 0)]
		[InlineData(typeof(OracleDialect), "BLOB", 0, 0, DbType.Binary, 0)]
		[InlineData(typeof(OracleDialect), "VARCHAR2", 0, 0, DbType.String, 0)]
		public void ColumnTypesMapToDbTypes(Type dialect, string type, int precision, int scale, DbType expected, int length)
		{
			// CheckColumn is expected to derive DbType and Length from these three inputs alone.
			BaseColumnSchema col = new BaseColumnSchema { ColumnType = type, Precision = precision, Scale = scale };
			((Dialect)Activator.CreateInstance(dialect)).CheckColumn(col);
			Assert.Equal(expected, col.DbType);
			Assert.Equal(length, col.Length);
		}

		[Fact]
		public void OleDbDriversFilterTheirCatalogue()
		{
			OwnerProbe oracle = new OwnerProbe();
			oracle.ConnectionString = "Provider=MSDAORA;Data Source=orcl;User ID=scott;Password=tiger";
			// The owner restriction is the connection string's User ID in upper case, so "scott"
			// becomes "SCOTT".
			Assert.Equal("SCOTT", oracle.Filter()[1]);
			// A Numeric column of precision 10 loads as length 10 with DbType Int32, matching the
			// Oracle NUMBER mapping above.
			BaseColumnSchema number = oracle.Column(10);
			Assert.Equal(10, number.Length);
			Assert.Equal(DbType.Int32, number.DbType);

			ProcedureNameProbe sql = new ProcedureNameProbe();
			// Names with the "dt_" prefix or a ";0" suffix are rejected, and a passing name loses
			// its ";1" suffix.
			Assert.Null(sql.Check("dt_helper;1"));
			Assert.Null(sql.Check("GetUser;0"));
			Assert.Equal("Proc1", sql.Check("Proc1;1"));
		}
	}
}
