using System.Data.Common;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Data.Persistance.Helper
{
    /// <summary>
    /// The transaction a scope runs on an open connection, so code given only the connection can
    /// join it
    /// </summary>
    public static class ConnectionTransactions
    {
        private static readonly ConditionalWeakTable<DbConnection, DbTransaction> s_tableTransactions =
            new ConditionalWeakTable<DbConnection, DbTransaction>();

        /// <summary>
        /// Records the connection's transaction; null forgets it
        /// </summary>
        public static void Set(DbConnection connection, DbTransaction transaction)
        {
            s_tableTransactions.Remove(connection);
            if (transaction != null)
            {
                s_tableTransactions.Add(connection, transaction);
            }
        }

        /// <summary>
        /// The connection's transaction, or null
        /// </summary>
        public static DbTransaction Get(DbConnection connection)
        {
            return s_tableTransactions.TryGetValue(connection, out DbTransaction transaction) ? transaction : null;
        }
    }
}
