using System;
using System.Collections.Concurrent;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace WelmeLio.Core.Data.Persistance.CRM.Helper
{
    /// <summary>
    /// One CRUD operator per entity type and dialect
    /// </summary>
    public static class CRUDOperatorCache
    {
        private static readonly ConcurrentDictionary<Tuple<Type, Type>, object> s_dictOperators =
            new ConcurrentDictionary<Tuple<Type, Type>, object>();

        /// <summary>
        /// The operator for entity T on the connection's database
        /// </summary>
        public static ICRUDOperator<T> Operator<T>(IScopeConnection scopeConnection)
        {
            IDataFactory dataFactory = scopeConnection.Factory;
            var key = Tuple.Create(typeof(T), dataFactory.GetType());
            return (ICRUDOperator<T>)s_dictOperators.GetOrAdd(key, o => new CRUDOperator<T>(dataFactory));
        }
    }
}
