using System;
using System.Data.Common;

namespace WelmeLio.Core.Data.Persistance.CRM.Interface
{
    /// <summary>
    /// One entered scope of a scope connection: the open connection and the transaction it runs in
    /// </summary>
    public interface IScopeInstance : IDisposable
    {
        /// <summary>
        /// The open connection
        /// </summary>
        DbConnection Connection { get; }

        /// <summary>
        /// The transaction of the outermost scope, which commands must join
        /// </summary>
        DbTransaction Transaction { get; }
    }
}
