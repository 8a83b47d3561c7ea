/*
 * Checks how DBDriver picks a driver class: from the application configuration, from keywords in a
 * connection string, or from a provider-type name. It also checks that drivers built from
 * different connection strings reach different databases. A nested subclass builds an ODBC driver
 * by naming the ADO.NET types for ReflectionBaseDriver to load.
 */
using System;
using NDO.Driver;
using Xunit;

namespace NDO.Tests
{
	public class DriverTests
	{
		private class OdbcByReflection : ReflectionBaseDriver
		{
			/// <summary>
			/// The assembly name comes first, then the full names of the connection, parameter,
			/// command and data-adapter types.
			/// </summary>
			public OdbcByReflection() : base("System.Data", "System.Data.Odbc.OdbcConnection", "System.Data.Odbc.OdbcParameter",
				"System.Data.Odbc.OdbcCommand", "System.Data.Odbc.OdbcDataAdapter")
			{
			}
		}

		[Fact]
		public void InstanceComesFromAppConfig()
		{
			DBDriver driver = DBDriver.Instance;
			Assert.IsType<MySqlDriver>(driver);
			Assert.Equal(TestDb.ConnectionString, driver.ConnectionString);
			Assert.IsType<MySqlDialect>(driver.Dialect);
			Assert.IsType<MySqlDriver>(NDOManager.Instance.Driver);
		}

		/// <summary>
		/// Keywords decide the driver. Provider picks an OLE DB driver by provider name, Driver or
		/// DSN picks ODBC, Initial Catalog picks SQL Server, and User ID without a Provider picks
		/// Oracle's client.
		/// </summary>
		[Theory]
		[InlineData("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=a.mdb", typeof(JetDriver))]
		[InlineData("Provider=SQLOLEDB;Data Source=.;Initial Catalog=db", typeof(SqlOledbDriver))]
		[InlineData("Provider=MSDAORA;Data Source=orcl;User ID=scott", typeof(OracleOledbDriver))]
		[InlineData("Provider=Other.Provider;Data Source=x", typeof(OledbDriver))]
		[InlineData("Driver={MariaDB Unicode};Server=127.0.0.1", typeof(OdbcDriver))]
		[InlineData("DSN=ndo", typeof(OdbcDriver))]
		[InlineData("Data Source=.;Initial Catalog=db", typeof(SqlClientDriver))]
		[InlineData("Data Source=orcl;User ID=scott", typeof(OracleClientDriver))]
		public void ConnectionStringKeywordsPickTheDriver(string connectionString, Type expected)
		{
			DBDriver driver = DBDriver.GetInstance(connectionString);
			Assert.IsType(expected, driver);
			Assert.Equal(connectionString, driver.ConnectionString);
		}

		[Theory]
		[InlineData("mysql", typeof(MySqlDriver))]
		[InlineData(" MySQL ", typeof(MySqlDriver))]
		[InlineData("sql2000", typeof(SqlClientDriver))]
		[InlineData("odbc", typeof(OdbcDriver))]
		[InlineData("oracle", typeof(OracleClientDriver))]
		[InlineData("oledb", typeof(JetDriver))]
		public void ProviderTypePicksTheDriver(string providerType, Type expected)
		{
			// "oledb" is paired with a Jet connection string, and the expected driver is JetDriver
			// rather than the generic OledbDriver.
			string cs = providerType == "oledb" ? "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=a.mdb" : TestDb.ConnectionString;
			Assert.IsType(expected, DBDriver.GetInstance(providerType, cs));
		}

		[Fact]
		public void EachDriverConnectsToItsOwnDatabase()
		{
			TestDb.Reset();
			// Swapping the database name yields a second driver whose manager and schema see
			// information_schema, while the default instance stays on ndo_test.
			DBDriver other = DBDriver.GetInstance("mysql", TestDb.ConnectionString.Replace("ndo_test", "information_schema"));
			Assert.Equal("information_schema", NDOManager.GetInstance(other).CreateStatement("SELECT DATABASE()").GetScalar());
			Assert.Equal("ndo_test", NDOManager.Instance.CreateStatement("SELECT DATABASE()").GetScalar());
			Assert.False(other.DbSchema.TableList.Contains("Person"));
			DBDriver odbc = new OdbcByReflection();
			odbc.ConnectionString = "DSN=ndo";
			Assert.IsType<System.Data.Odbc.OdbcConnection>(odbc.CreateConnection());
			Assert.IsType<System.Data.Odbc.OdbcCommand>(odbc.CreateCommand());
		}

		[Fact]
		public void UnknownProviderTypeOrNoConnectionStringIsRefused()
		{
			Assert.Throws<NullReferenceException>(() => DBDriver.GetInstance("db2", TestDb.ConnectionString));
			// A null connection string is refused with ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => DBDriver.GetInstance("mysql", null));
		}
	}
}
