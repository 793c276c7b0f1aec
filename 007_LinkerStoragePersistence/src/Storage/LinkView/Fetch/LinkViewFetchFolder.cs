/*
 * Fetches links scoped to one folder, whose membership is held in FolderPage rows: a row with a
 * DateDeleted value is a removal, and a row without one is a current member. The folder ID from
 * the constructor is bound as the folderID parameter in every query. Listing queries get a
 * current-member filter added before the base class's own conditions. Deletion tracking reads the
 * latest removal date or the removed page IDs, optionally only those removed after a given date.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Persistence.Model.Lifetime;
using Linker.Storage.Persistence.Model.View;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.LinkView.Fetch
{
    public class LinkViewFetchFolder : LinkViewFetch
    {
        readonly Guid _guidFolderID;

        internal LinkViewFetchFolder(IScopeConnection scopeConnection, ListFilterQP listFilter, Guid guidFolderId)
        : base(scopeConnection, listFilter)
        {
            _guidFolderID = guidFolderId;
        }

        public override DateTime? FetchLastDelete()
        {
            DateTime? dateLastDelete;

            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                dynamic dynParams = new ExpandoObject();
                StringBuilder sb = new StringBuilder();

                // MAX over no matching rows yields null, so a folder that never lost a page
                // returns null.
                sb.Append("SELECT MAX(DateDeleted) FROM FolderPage WHERE FolderID = @folderID AND DateDeleted IS NOT NULL");
                dynParams.folderID = _guidFolderID;

                dateLastDelete = DTOMacro.FetchSingle<DateTime?>(scopeInstance, sb.ToString(), dynParams);
            }

            return dateLastDelete;
        }

        public override IEnumerable<long> FetchDeleted(DeltaMonitor deltaMonitor)
        {
            dynamic dynParams = new ExpandoObject();
            StringBuilder sb = new StringBuilder();

            // Pages still in the folder are excluded. Each ID is returned with its dates so the
            // monitor can inspect the whole row.
            sb.Append("SELECT PageID as ID, DateCreated, DateModified, DateDeleted FROM FolderPage WHERE FolderID = @folderID AND DateDeleted IS NOT NULL");
            dynParams.folderID = _guidFolderID;

            if (deltaMonitor.LastDeleted.HasValue)
            {
                // Strictly greater, so a removal at exactly LastDeleted is not returned again.
                sb.AppendLine(" AND DateDeleted > @dateDeleted");
                dynParams.dateDeleted = deltaMonitor.LastDeleted;
            }

            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (DeletedItemView<long> oView in DTOMacro.FetchAll<DeletedItemView<long>>(scopeInstance, sb.ToString(), dynParams))
                {
                    // Each row goes to the monitor before its ID is yielded, so a caller that
                    // stops early has passed it only the rows it received.
                    deltaMonitor.CheckDeleted(oView);
                    yield return oView.ID;
                }
            }
        }

        protected override void AddScopeWHEREExpression(List<string> sqlLines, object dynParams, bool bNoTags)
        {
            // Only pages whose folder row has no DateDeleted value count as folder members.
            sqlLines.Add("Page.ID IN (SELECT PageID FROM FolderPage WHERE FolderID = @folderID AND DateDeleted IS NULL)");
            ((dynamic) dynParams).folderID = _guidFolderID;

            base.AddScopeWHEREExpression(sqlLines, dynParams, bNoTags);
        }
    }
}
