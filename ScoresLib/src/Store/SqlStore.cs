/*
 * Wraps a provider factory and one lazily created connection that all commands share, with Start
 * and Stop opening and closing it. Subclasses build typed parameters with _parameter and run SQL
 * through Read, which hands back an open reader, or Exec, which runs a statement and disposes its
 * command.
 */
using System;
using System.Data;
using System.Data.Common;

namespace ScoresLib.Store
{
    public class SqlStore:IService
    {
        DbProviderFactory _factory;
        string _connectionString;
        IDbConnection _connection;
        bool _isDisposed = false;
        /// <summary>
        /// Guards the creation of the shared connection in Connection.
        /// </summary>
        object _syncRoot = new object();
        public SqlStore(DbProviderFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Copied onto a connection only when one is created, so a change takes effect the next
        /// time the connection is recreated; set it before Start.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                _connectionString = value;
            }
        }

        /// <summary>
        /// Replaces a missing, broken or closed connection, using a check, lock and re-check so
        /// racing callers create only one. The new connection is opened only while the store is
        /// Started, so while Stopped callers get a closed connection.
        /// </summary>
        protected IDbConnection Connection
        {
            get
            {
                if(_connection == null || _connection.State == ConnectionState.Broken || _connection.State == ConnectionState.Closed)
                {
                    lock (_syncRoot)
                    {
                        if (_connection == null || _connection.State == ConnectionState.Broken || _connection.State == ConnectionState.Closed)
                        {
                            if (_connection != null) _connection.Dispose();
                            _connection = _factory.CreateConnection();
                            _connection.ConnectionString = ConnectionString;
                            if (_state == ServiceState.Started) _connection.Open();
                        }
                    }
                }
                return _connection;
            }
        }

        /// <summary>
        /// Strings are bound as DbType.AnsiString and ints as DbType.Int32; any other type needs
        /// the three-argument overload.
        /// </summary>
        protected IDataParameter _parameter(string name, string value)
        {
            return _parameter(name, value, DbType.AnsiString);
        }

        protected IDataParameter _parameter(string name, int value)
        {
            return _parameter(name, value, DbType.Int32);
        }

        protected IDataParameter _parameter(string name, object value, DbType type)
        {
            IDataParameter parm = _factory.CreateParameter();
            parm.DbType = type;
            parm.ParameterName = name;
            parm.Value = value;

            return parm;
        }

        /// <summary>
        /// The caller owns the returned reader and must dispose it, as GetBoard and FindScore do
        /// with using.
        /// </summary>
        protected IDataReader Read(string sql, params IDataParameter[] parameters)
        {
            IDbCommand command = _factory.CreateCommand();
            command.Connection = this.Connection;
            command.CommandText = sql;
            foreach (var p in parameters)
            {
                command.Parameters.Add(p);
            }
            return command.ExecuteReader();
        }

        /// <summary>
        /// The command is disposed after it runs, and the count of affected rows is discarded.
        /// </summary>
        protected void Exec(string sql, params IDataParameter[] parameters)
        {
            using (IDbCommand command = _factory.CreateCommand())
            {
                command.Connection = this.Connection;
                command.CommandText = sql;
                foreach (var p in parameters)
                {
                    command.Parameters.Add(p);
                }
                command.ExecuteNonQuery();
            }
        }

        ServiceState _state = ServiceState.Stopped;

        public ServiceState State { get { return _state; } }

        /// <summary>
        /// While Stopped, Connection yields a closed connection, which Open then opens; calling
        /// Start again while started does nothing.
        /// </summary>
        public void Start()
        {
            if (State != ServiceState.Started)
            {
                Connection.Open();
                _state = ServiceState.Started;
            }
        }

        /// <summary>
        /// After Close the connection's state is Closed, so the next use of Connection replaces it
        /// with a fresh connection that stays unopened until Start runs again.
        /// </summary>
        public void Stop()
        {
            if (State != ServiceState.Stopped)
            {
                Connection.Close();
                _state = ServiceState.Stopped;
            }
        }

        /// <summary>
        /// Stops a started store, disposes the connection, and does nothing on later calls.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
                if (State == ServiceState.Started)
                {
                    Stop();
                }
                if (_connection != null) _connection.Dispose();
            }
        }
    }
}
