using System;
using System.Data;
using NDO.Common;
using NDO.Driver;
using NDO.Impl;

namespace NDO
{
	/// <summary>
	/// One connection from a driver, with its transaction and the settings that the statements
	/// read before each run.
	/// </summary>
	public interface IDbManager : IDisposable
	{
		DBDriver Driver { get; }
		IDbConnection Connection { get; }
		IDbTransaction Transaction { get; }
		bool AutoClose { get; set; }
		int CommandTimeout { get; set; }
		bool IsEnableParamCache { get; set; }
		void Open();
		bool IsOpen();
		void Close();
		IDbTransaction BeginTransaction();
		void Commit();
		void Rollback();
		IStatement CreateStatement();
		IStatement CreateStatement(string commandText);
		void CloseReader(ref IDataReader reader);
	}

	/// <summary>
	/// The manager that queries, records and entities are built on.
	/// </summary>
	public interface INDOManager : IDbManager
	{
		/// <summary>
		/// A query over the table of T, filling a new T: db.Find&lt;Person&gt;().Where("id", 1).Get().
		/// </summary>
		EntityQuery Find<T>() where T : Entity, new();
	}

	public class DbManager : INDOManager
	{
		private DBDriver driver;
		private IDbConnection connection;
		private IDbTransaction transaction;
		private bool autoClose = true;
		private int commandTimeout = 30;
		private bool isEnableParamCache = false;

		public DbManager(DBDriver driver)
		{
			ArgumentValidation.CheckForNullReference(driver, "driver");
			this.driver = driver;
		}

		public DBDriver Driver
		{
			get { return driver; }
		}

		/// <summary>
		/// Created from the driver on first use and kept for the life of the manager.
		/// </summary>
		public IDbConnection Connection
		{
			get
			{
				if (connection == null)
				{
					connection = driver.CreateConnection();
				}
				return connection;
			}
		}

		public IDbTransaction Transaction
		{
			get { return transaction; }
		}

		/// <summary>
		/// On by default: each statement closes the connection after it runs, or hands the
		/// closing to its reader.
		/// </summary>
		public bool AutoClose
		{
			get { return autoClose; }
			set { autoClose = value; }
		}

		public int CommandTimeout
		{
			get { return commandTimeout; }
			set { commandTimeout = value; }
		}

		public bool IsEnableParamCache
		{
			get { return isEnableParamCache; }
			set { isEnableParamCache = value; }
		}

		public void Open()
		{
			if (!IsOpen())
			{
				Connection.Open();
			}
		}

		public bool IsOpen()
		{
			return connection != null && connection.State == ConnectionState.Open;
		}

		/// <summary>
		/// An open transaction and its connection are left alone, so the statements that follow
		/// join it; Commit or Rollback ends it and then closes the connection when AutoClose is on.
		/// </summary>
		public void Close()
		{
			if (transaction == null && connection != null)
			{
				connection.Close();
			}
		}

		/// <summary>
		/// Opens the connection and starts a transaction, or returns the one already open, so
		/// every statement run until Commit or Rollback joins it.
		/// </summary>
		public IDbTransaction BeginTransaction()
		{
			if (transaction == null)
			{
				Open();
				transaction = connection.BeginTransaction();
			}
			return transaction;
		}

		public void Commit()
		{
			EndTransaction(true);
		}

		public void Rollback()
		{
			EndTransaction(false);
		}

		/// <summary>
		/// Ends the open transaction, if any, then closes the connection when AutoClose is on.
		/// </summary>
		private void EndTransaction(bool commit)
		{
			if (transaction != null)
			{
				IDbTransaction t = transaction;
				transaction = null;
				if (commit)
				{
					t.Commit();
				}
				else
				{
					t.Rollback();
				}
				if (autoClose)
				{
					Close();
				}
			}
		}

		public IStatement CreateStatement()
		{
			return new Statement(this);
		}

		public IStatement CreateStatement(string commandText)
		{
			return new Statement(this, commandText);
		}

		public void CloseReader(ref IDataReader reader)
		{
			if (reader != null && !reader.IsClosed)
			{
				reader.Close();
			}
			reader = null;
		}

		public EntityQuery Find<T>() where T : Entity, new()
		{
			return new EntityQuery(new T(), this);
		}

		/// <summary>
		/// An open transaction is rolled back, as the database does when a connection goes away.
		/// </summary>
		public void Dispose()
		{
			Rollback();
			if (connection != null)
			{
				connection.Dispose();
				connection = null;
			}
		}
	}

	/// <summary>
	/// Creates managers: from the App.config settings, from a connection string, or over a driver.
	/// Each call gives a manager with its own connection.
	/// </summary>
	public class NDOManager : DbManager
	{
		public NDOManager(DBDriver driver) : base(driver)
		{
		}

		public static INDOManager Instance
		{
			get { return new NDOManager(DBDriver.Instance); }
		}

		public static INDOManager GetInstance(string connectionString)
		{
			return new NDOManager(DBDriver.GetInstance(connectionString));
		}

		public static INDOManager GetInstance(DBDriver driver)
		{
			return new NDOManager(driver);
		}
	}
}
