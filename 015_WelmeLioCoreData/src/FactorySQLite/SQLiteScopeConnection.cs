/*
 * Enter and Leave count nested scopes under a monitor lock. The first Enter opens a fresh
 * connection, registers the LIKE function and begins a transaction, and the Leave that brings the
 * count back to zero commits and disposes both, then wakes waiting threads. Only the thread that
 * holds the open scopes may nest further; other threads block in Enter. ScopeInstance reads the
 * current connection and transaction from its owner, and the static constructor makes Dapper map
 * Guids through GuidTypeHandler.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Threading;
using Dapper;
using Microsoft.Data.Sqlite;
using WelmeLio.Core.Data.Persistance;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.Helper;

namespace WelmeLio.Core.Data.FactorySQLite
{
    /// <summary>
    /// A SQLite database file reached through scopes. The file is open only while a scope is
    /// entered; nested lock and update scopes share one connection and one transaction, committed
    /// when the outermost scope ends. One thread holds the scopes at a time; others wait
    /// </summary>
    public class SQLiteScopeConnection : IScopeConnection
    {
        #region Scope instance

        /// <summary>
        /// Connection and Transaction are read from the owner on each access, so they are null once
        /// the outermost scope has closed.
        /// </summary>
        private class ScopeInstance : IScopeInstance
        {
            private readonly SQLiteScopeConnection _scopeConnection;
            /// <summary>
            /// Stops a second Dispose from calling Leave again, which would otherwise close a scope
            /// opened by other code.
            /// </summary>
            private bool _bDisposed;

            public ScopeInstance(SQLiteScopeConnection scopeConnection)
            {
                _scopeConnection = scopeConnection;
            }

            public DbConnection Connection => _scopeConnection._connection;

            public DbTransaction Transaction => _scopeConnection._transaction;

            public void Dispose()
            {
                if (!_bDisposed)
                {
                    _bDisposed = true;
                    _scopeConnection.Leave();
                }
            }
        }

        #endregion

        #region Fields

        private readonly string _strFileName;
        private readonly string _strConnectionString;
        private readonly object _objLock = new object();
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;
        /// <summary>
        /// Number of scopes currently entered; 0 means the file is closed and _connection and
        /// _transaction are null.
        /// </summary>
        private int _intDepth;
        /// <summary>
        /// Managed thread id of the scope holder, reset to 0 when the depth returns to 0.
        /// </summary>
        private int _intOwnerThread;
        private bool _bDisposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Dapper's SqlMapper is process-wide, so once this class is first used, every Dapper Guid
        /// and Guid? value goes through GuidTypeHandler.
        /// </summary>
        static SQLiteScopeConnection()
        {
            SqlMapper.RemoveTypeMap(typeof(Guid));
            SqlMapper.RemoveTypeMap(typeof(Guid?));
            SqlMapper.AddTypeHandler(new GuidTypeHandler());
        }

        private SQLiteScopeConnection(string strFileName)
        {
            _strFileName = strFileName;
            // Pooling is off, so disposing the connection in Close releases the file rather than
            // keeping it in a pool; ReadWriteCreate creates a missing file on the first Open.
            _strConnectionString = new SqliteConnectionStringBuilder()
            {
                DataSource = strFileName,
                Mode = SqliteOpenMode.ReadWriteCreate,
                Pooling = false,
                DefaultTimeout = 30
            }.ToString();
        }

        #endregion

        #region Factory

        /// <summary>
        /// Opens the database file, which is created when missing
        /// </summary>
        public static SQLiteScopeConnection OpenDataBase(string strFileName)
        {
            return new SQLiteScopeConnection(strFileName);
        }

        /// <summary>
        /// Creates the database file (an existing empty file is taken as new) and opens it
        /// </summary>
        public static SQLiteScopeConnection CreateDataBase(string strFileName)
        {
            // A zero-length file is accepted and filled as a new database.
            if (File.Exists(strFileName) && new FileInfo(strFileName).Length > 0)
            {
                throw new IOException("The database file already exists: " + strFileName);
            }
            SQLiteScopeConnection scopeConnection = new SQLiteScopeConnection(strFileName);
            // The write inside the scope gives the file content. The scope goes from depth 0 to 1
            // (open), then back to 0 on dispose, which commits and closes.
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                scopeInstance.Connection.Execute("PRAGMA user_version = 1", transaction: scopeInstance.Transaction);
            }
            return scopeConnection;
        }

        #endregion

        #region IScopeConnection

        /// <summary>
        /// The database file
        /// </summary>
        public string FileName => _strFileName;

        /// <summary>
        /// SQLite dialect and types
        /// </summary>
        public IDataFactory Factory => SQLiteDataFactory.Instance;

        /// <summary>
        /// A connection to the same file with scopes of its own
        /// </summary>
        public IScopeConnection Clone()
        {
            // The clone has its own lock and depth, so waits between clones on the same file are
            // left to SQLite rather than to Enter.
            return new SQLiteScopeConnection(_strFileName);
        }

        /// <summary>
        /// Holds the database open (one transaction) until disposed
        /// </summary>
        public IDisposable EnterLock()
        {
            return Enter();
        }

        /// <summary>
        /// Enters a scope for reading and writing
        /// </summary>
        public IScopeInstance EnterUpdate()
        {
            return Enter();
        }

        /// <summary>
        /// Throws InvalidDataException when "PRAGMA integrity_check" does not answer "ok", and the
        /// provider's exception when the file is no database
        /// </summary>
        public void CheckIntegrity()
        {
            // If this thread already holds a scope, the check runs inside that scope's
            // transaction.
            using (IScopeInstance scopeInstance = EnterUpdate())
            {
                string strResult = scopeInstance.Connection.ExecuteScalar<string>("PRAGMA integrity_check", transaction: scopeInstance.Transaction);
                // ExecuteScalar reads only the first row, so on failure the message carries the
                // first problem reported.
                if (!string.Equals(strResult, "ok", StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException("Database integrity check failed: " + strResult);
                }
            }
        }

        /// <summary>
        /// Closes the file if a scope is still open
        /// </summary>
        public void Dispose()
        {
            lock (_objLock)
            {
                if (!_bDisposed)
                {
                    _bDisposed = true;
                    // Open scopes are committed and closed now; ScopeInstance.Dispose calls that
                    // come later find depth 0 and return.
                    if (_intDepth > 0)
                    {
                        _intDepth = 0;
                        Close();
                    }
                }
            }
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Scopes

        private ScopeInstance Enter()
        {
            int intThread = Environment.CurrentManagedThreadId;
            lock (_objLock)
            {
                // The owner thread passes straight through to nest. A loop is needed because
                // PulseAll wakes every waiter and only one can take the scope.
                while (_intDepth > 0 && _intOwnerThread != intThread)
                {
                    Monitor.Wait(_objLock);
                }
                // Checked after waiting, so a thread woken after Dispose throws instead of
                // reopening the file.
                if (_bDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }
                // Only the outermost Enter opens: Enter, Enter, Leave, Leave gives depth 1 (open),
                // 2, 1, 0 (commit and close).
                if (_intDepth == 0)
                {
                    Open();
                }
                _intDepth++;
                _intOwnerThread = intThread;
                return new ScopeInstance(this);
            }
        }

        private void Leave()
        {
            lock (_objLock)
            {
                // A Leave after Dispose has reset the depth does nothing.
                if (_intDepth == 0)
                {
                    return;
                }
                _intDepth--;
                if (_intDepth == 0)
                {
                    _intOwnerThread = 0;
                    // PulseAll runs in finally, so waiters wake even when the commit throws; the
                    // depth is already 0, so the next Enter opens afresh.
                    try
                    {
                        Close();
                    }
                    finally
                    {
                        Monitor.PulseAll(_objLock);
                    }
                }
            }
        }

        private void Open()
        {
            SqliteConnection connection = new SqliteConnection(_strConnectionString);
            try
            {
                connection.Open();
                // Functions are per connection, so the two-argument like is registered again on
                // each Open, replacing SQLite's built-in LIKE with SQLiteLike.Like.
                connection.CreateFunction<string, string, bool?>("like", SQLiteLike.Like, true);
                _transaction = connection.BeginTransaction();
                // _connection is set only after the transaction begins, so an open connection
                // always has its transaction.
                _connection = connection;
                ConnectionTransactions.Set(_connection, _transaction);
            }
            catch (Exception)
            {
                // The exception leaves Enter before _intDepth++, so the depth stays 0 and the next
                // Enter tries Open again.
                connection.Dispose();
                _transaction = null;
                throw;
            }
        }

        private void Close()
        {
            SqliteConnection connection = _connection;
            SqliteTransaction transaction = _transaction;
            // The fields are cleared before Commit, so a failing commit still leaves this object
            // closed, with the transaction and connection disposed in finally.
            _connection = null;
            _transaction = null;
            try
            {
                transaction?.Commit();
            }
            finally
            {
                transaction?.Dispose();
                if (connection != null)
                {
                    ConnectionTransactions.Set(connection, null);
                    connection.Dispose();
                }
            }
        }

        #endregion
    }
}
