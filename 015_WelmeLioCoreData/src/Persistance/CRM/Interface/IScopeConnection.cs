using System;

namespace WelmeLio.Core.Data.Persistance.CRM.Interface
{
    /// <summary>
    /// A database reached through nested scopes: the connection is open only while a scope is
    /// entered, and all nested scopes share one transaction, committed when the outermost ends
    /// </summary>
    public interface IScopeConnection : IDisposable
    {
        /// <summary>
        /// A connection to the same database with scopes of its own
        /// </summary>
        IScopeConnection Clone();

        /// <summary>
        /// Holds the database (connection and transaction) until disposed
        /// </summary>
        IDisposable EnterLock();

        /// <summary>
        /// Enters a scope for reading and writing; dispose to leave it
        /// </summary>
        IScopeInstance EnterUpdate();

        /// <summary>
        /// The dialect and type mapping of the database
        /// </summary>
        IDataFactory Factory { get; }

        /// <summary>
        /// Throws when the database file is damaged
        /// </summary>
        void CheckIntegrity();
    }
}
