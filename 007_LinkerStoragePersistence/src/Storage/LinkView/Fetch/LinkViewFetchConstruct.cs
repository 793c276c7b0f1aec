/*
 * Fetches link-view data for a total refresh of the list, reusing the LinkViewFetch base behaviour
 * unchanged: each override here passes its arguments straight to the base implementation.
 */
using System;
using System.Collections.Generic;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Model.Parameter;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.LinkView.Fetch
{
    /// <summary>
    ///     Contains the class that fetches data when the command is the total list update. i.e., a total refresh.
    /// </summary>
    public class LinkViewFetchConstruct : LinkViewFetch
    {
        /// <summary>
        /// Passes the connection and list filter to the base fetch without extra setup.
        /// </summary>
        internal LinkViewFetchConstruct(IScopeConnection scopeConnection, ListFilterQP listFilter) : base(scopeConnection, listFilter)
        {

        }

        public override DateTime? FetchLastDelete()
        {
            return base.FetchLastDelete();
        }

        public override IEnumerable<long> FetchDeleted(DeltaMonitor deltaMonitor)
        {
            return base.FetchDeleted(deltaMonitor);
        }

        protected override void AddScopeJOINExpression(List<string> sqlLines, bool bNoTags)
        {
            base.AddScopeJOINExpression(sqlLines, bNoTags);
        }

        protected override void AddScopeWHEREExpression(List<string> sqlLines, dynamic dynParams, bool bNoTags)
        {
            // The cast to object makes this call bind at compile time to the base method; passing
            // the dynamic value as is would defer overload resolution to run time.
            base.AddScopeWHEREExpression(sqlLines, (object)dynParams, bNoTags);
        }
    }
}
