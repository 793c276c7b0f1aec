using System.Collections.Generic;
using System.Linq;
using Dapper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro
{
    /// <summary>
    /// SQL run in an entered scope; parameters come as anonymous objects or ExpandoObjects, and
    /// enumerable values expand for "IN @name"
    /// </summary>
    public static class DTOMacro
    {
        /// <summary>
        /// Runs a statement; returns the rows affected
        /// </summary>
        public static int Execute(this IScopeInstance scopeInstance, string strSQL, object param = null)
        {
            return scopeInstance.Connection.Execute(strSQL, param, scopeInstance.Transaction);
        }

        /// <summary>
        /// The first column of the first row, or default
        /// </summary>
        public static T ExecuteScalar<T>(this IScopeInstance scopeInstance, string strSQL, object param = null)
        {
            return scopeInstance.Connection.ExecuteScalar<T>(strSQL, param, scopeInstance.Transaction);
        }

        /// <summary>
        /// The first column of the first row, or default, of a statement that carries its parameters
        /// </summary>
        public static T ExecuteScalar<T>(this IScopeInstance scopeInstance, CommandDefinition command)
        {
            return scopeInstance.ExecuteScalar<T>(command.CommandText, command.Parameters);
        }

        /// <summary>
        /// The first row mapped to T, or default
        /// </summary>
        public static T FetchSingle<T>(this IScopeInstance scopeInstance, string strSQL, object param = null)
        {
            return scopeInstance.Connection.QueryFirstOrDefault<T>(strSQL, param, scopeInstance.Transaction);
        }

        /// <summary>
        /// All rows mapped to T (read fully before returning)
        /// </summary>
        public static IEnumerable<T> FetchAll<T>(this IScopeInstance scopeInstance, string strSQL, object param = null)
        {
            return scopeInstance.Connection.Query<T>(strSQL, param, scopeInstance.Transaction).ToList();
        }
    }
}
