/*
 * Reads a table's newest DateModified and DateDeleted in one aggregate query inside an update
 * scope, and maps the row by its column aliases onto ChangeDTOC.
 */
using WelmeLio.Core.Data.Model.ModelDTO.Composite;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace WelmeLio.Core.Data.Persistance.CRM.Extensions
{
    /// <summary>
    /// Queries on a scope connection
    /// </summary>
    public static class ScopeConnectionExtensions
    {
        /// <summary>
        /// Latest DateModified and DateDeleted of the table
        /// </summary>
        public static ChangeDTOC GetChange(this IScopeConnection scopeConnection, string strTableName)
        {
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                // The table name is quoted into the SQL text because SQL parameters can't stand
                // for names.
                string strTable = scopeConnection.Factory.Dialect.QuoteName(strTableName);
                return scopeInstance.FetchSingle<ChangeDTOC>(
                    "SELECT MAX(DateModified) AS LastModified, MAX(DateDeleted) AS LastDeleted FROM " + strTable);
            }
        }
    }
}
