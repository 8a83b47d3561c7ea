/*
 * Wraps an OleDbCommand in IDbCommand and forwards every member to it, so it can be used wherever
 * IDbCommand is expected. The only state beyond the inner command is a JetDbConnection wrapper.
 * The Connection setter unwraps that wrapper to its OleDbConnection. The getter wraps the inner
 * command's connection on demand and keeps that wrapper for later reads.
 */
using System.Data;
using System.Data.OleDb;

namespace NDO.Jet
{
    /// <summary>
    /// Exposes an OleDbCommand through IDbCommand and hands every call to it. A JetDbConnection
    /// given as the connection is unwrapped to its OleDbConnection.
    /// </summary>
    public sealed class JetDbCommand : IDbCommand
    {
        OleDbCommand _command;
        /// <summary>
        /// The wrapper that was last set, or last created by the getter; later gets hand back this
        /// same object.
        /// </summary>
        JetDbConnection _connection;

        internal OleDbCommand Command
        {
            get
            {
                return _command;
            }
        }

        public JetDbCommand()
        {
            _command = new OleDbCommand();
        }

        /// <summary>
        /// Wraps the given command without copying it, so changes made through either reference
        /// show in both.
        /// </summary>
        public JetDbCommand(OleDbCommand command)
        {
            _command = command;
        }

        public IDbConnection Connection
        {
            get
            {
                // The wrapper is built only when the inner command has a connection, so a command
                // without one returns null.
                if (_connection == null && _command.Connection != null)
                {
                    _connection = new JetDbConnection(_command.Connection);
                }
                return _connection;
            }
            set
            {
                // A JetDbConnection is cached and unwrapped. A plain OleDbConnection is set
                // directly and leaves the cache null until the next get. Any other type sets both
                // the cache and the inner connection to null.
                _connection = value as JetDbConnection;
                _command.Connection = _connection != null ? _connection.Connection : value as OleDbConnection;
            }
        }

        public IDbTransaction Transaction
        {
            get { return _command.Transaction; }
            // Anything other than an OleDbTransaction becomes null here, because of the as cast.
            set { _command.Transaction = value as OleDbTransaction; }
        }

        public string CommandText
        {
            get { return _command.CommandText; }
            set { _command.CommandText = value; }
        }

        public int CommandTimeout
        {
            get { return _command.CommandTimeout; }
            set { _command.CommandTimeout = value; }
        }

        public CommandType CommandType
        {
            get { return _command.CommandType; }
            set { _command.CommandType = value; }
        }

        public IDataParameterCollection Parameters
        {
            // The OleDb collection itself, so it holds OleDbParameter objects like those that
            // CreateParameter returns.
            get { return _command.Parameters; }
        }

        public UpdateRowSource UpdatedRowSource
        {
            get { return _command.UpdatedRowSource; }
            set { _command.UpdatedRowSource = value; }
        }

        public void Cancel()
        {
            _command.Cancel();
        }

        public IDbDataParameter CreateParameter()
        {
            return _command.CreateParameter();
        }

        public int ExecuteNonQuery()
        {
            return _command.ExecuteNonQuery();
        }

        public IDataReader ExecuteReader()
        {
            return _command.ExecuteReader();
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return _command.ExecuteReader(behavior);
        }

        public object ExecuteScalar()
        {
            return _command.ExecuteScalar();
        }

        public void Prepare()
        {
            _command.Prepare();
        }

        public void Dispose()
        {
            // Disposes only the inner command and leaves the connection, wrapped or not, as it
            // was.
            _command.Dispose();
        }
    }
}
