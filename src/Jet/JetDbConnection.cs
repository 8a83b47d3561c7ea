/*
 * Wraps an OleDbConnection behind IDbConnection, forwarding each member to it. CreateCommand wraps
 * the new OleDbCommand in a JetDbCommand, so commands from this connection use the Jet wrapper,
 * while transactions come back unwrapped. The internal Connection property gives other Jet types
 * the inner connection.
 */
using System.Data;
using System.Data.OleDb;


namespace NDO.Jet
{
    public sealed class JetDbConnection : IDbConnection
    {
        OleDbConnection _connection;

        internal OleDbConnection Connection
        {
            get
            {
                return _connection;
            }
        }

        public JetDbConnection()
        {
            _connection = new OleDbConnection();
        }

        public JetDbConnection(string connectionString)
        {
            _connection = new OleDbConnection(connectionString);
        }

        /// <summary>
        /// Adopts the given connection; Dispose disposes it, so it belongs to this wrapper from
        /// then on.
        /// </summary>
        public JetDbConnection(OleDbConnection connection)
        {
            _connection = connection;

        }

        public void ChangeDatabase(string databaseName)
        {
            this.Connection.ChangeDatabase(databaseName);
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            return this.Connection.BeginTransaction(il);
        }

        /// <summary>
        /// The parameterless overload is explicit, so it is reachable only through an IDbConnection
        /// reference.
        /// </summary>
        IDbTransaction IDbConnection.BeginTransaction()
        {
            return this.Connection.BeginTransaction();
        }

        public ConnectionState State
        {
            get { return this.Connection.State; }
        }

        public string ConnectionString
        {
            get { return this.Connection.ConnectionString; }
            set
            {
                this.Connection.ConnectionString = value;
            }
        }

        public IDbCommand CreateCommand()
        {
            return new JetDbCommand(this.Connection.CreateCommand());
        }

        public void Open()
        {
            this.Connection.Open();
        }

        /// <summary>
        /// Close leaves the inner connection reusable, while Dispose releases it.
        /// </summary>
        public void Close()
        {
            this.Connection.Close();
        }

        public string Database
        {
            get { return this.Connection.Database; }
        }

        public int ConnectionTimeout
        {
            get { return this.Connection.ConnectionTimeout; }
        }

        public void Dispose()
        {
            this.Connection.Dispose();
        }
    }
}
