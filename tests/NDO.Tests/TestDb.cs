/*
 * Gives every test the same MySQL database through the shared manager: the schema is built on the
 * first Reset, and each Reset then rewrites the rows. Parallel runs are switched off for the
 * assembly because all tests share these tables and one manager.
 */
using System.Collections;
using NDO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NDO.Tests
{
	/// <summary>
	/// Creates the test tables once per run, before any driver caches the schema, and resets
	/// their rows for each test.
	/// </summary>
	public static class TestDb
	{
		public const string ConnectionString = "Server=127.0.0.1;Port=3306;Database=ndo_test;Uid=ndo;Pwd=ndo;SslMode=Disabled";
		/// <summary>
		/// Set once all schema statements have run; later Resets only reload rows.
		/// </summary>
		private static bool created;

		/// <summary>
		/// Dependants are dropped before what they read or reference: view and procedure before
		/// Person, Person before Dept.
		/// </summary>
		private static readonly string[] Schema =
		{
			"DROP VIEW IF EXISTS PersonView",
			"DROP PROCEDURE IF EXISTS PersonsOlder",
			"DROP TABLE IF EXISTS Person",
			"DROP TABLE IF EXISTS Dept",
			"DROP TABLE IF EXISTS Item",
			"CREATE TABLE Dept (id INT PRIMARY KEY, name VARCHAR(50) NOT NULL)",
			"CREATE TABLE Person (id INT PRIMARY KEY, name VARCHAR(50) NOT NULL, age INT NULL, dept_id INT NULL, note TEXT NULL COMMENT 'free text', "
				+ "FOREIGN KEY (dept_id) REFERENCES Dept(id))",
			"CREATE TABLE Item (id INT AUTO_INCREMENT PRIMARY KEY, title VARCHAR(40) NOT NULL DEFAULT 'none', price DECIMAL(10,2) NULL, made DATETIME NULL)",
			"CREATE VIEW PersonView AS SELECT id, name, age FROM Person",
			"CREATE PROCEDURE PersonsOlder(IN minAge INT, OUT cnt INT) BEGIN "
				+ "SELECT COUNT(*) INTO cnt FROM Person WHERE age > minAge; SELECT id, name FROM Person WHERE age > minAge ORDER BY id; END",
		};

		/// <summary>
		/// Two departments and five people: ann 30 (1), bob 25 (1), cid 40 (2), dan null (2), eve 35 (none).
		/// </summary>
		public static INDOManager Reset()
		{
			// The Schema array doubles as the lock object so the build happens once.
			lock (Schema)
			{
				if (!created)
				{
					foreach (string sql in Schema)
					{
						Run(sql);
					}
					created = true;
				}
			}
			// Person is emptied before Dept and filled after it, because Person.dept_id references
			// Dept.id.
			Run("DELETE FROM Person");
			Run("DELETE FROM Dept");
			Run("DELETE FROM Item");
			Run("INSERT INTO Dept VALUES (1, 'sales'), (2, 'it')");
			Run("INSERT INTO Person (id, name, age, dept_id) VALUES (1, 'ann', 30, 1), (2, 'bob', 25, 1), (3, 'cid', 40, 2), (4, 'dan', NULL, 2), (5, 'eve', 35, NULL)");
			return NDOManager.Instance;
		}

		public static int Run(string sql)
		{
			return NDOManager.Instance.CreateStatement(sql).Update();
		}
	}
}
