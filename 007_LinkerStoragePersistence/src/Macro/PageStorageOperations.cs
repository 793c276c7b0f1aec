/*
 * Stamps Page rows as modified by setting DateModified to the current time and adding one to
 * ClientVersion inside the caller's scope. It handles either one link or many links. For many
 * links, the links are split with CollectionHelper.Partition at size 950, and each part is sent as
 * its own UPDATE with an IN list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Interface.Common;

using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Helper;

namespace Linker.Storage.Persistence.Macro
{
    public static class PageStorageOperations
    {
        public static void UpdateLinkPageModified(this IScopeInstance scopeInstance, ILinkID linkIds)
        {
            string strSQLCmd = @"UPDATE Page SET
                                DateModified    = @LastModified,
                                ClientVersion   = ClientVersion + 1
                            WHERE
                                ID = @pageID";
            // ClientVersion is incremented inside the SQL statement, so the current value never
            // has to be read first.
            DTOMacro.Execute(scopeInstance, strSQLCmd, new { LastModified = DateTime.Now, pageID = linkIds.PageID });
        }
        public static void UpdateLinkPagesModified(IScopeInstance scopeInstance, IEnumerable<ILinkID> enumLinks)
        {
            // Each partition becomes a separate statement, so the number of IDs in any one IN list
            // stays bounded by the partition size.
            foreach (IEnumerable<ILinkID> enumPartition in CollectionHelper.Partition(enumLinks, 950))
            {
                string strSQLCmd = @"UPDATE Page SET
                                    DateModified    = @LastModified,
                                    ClientVersion   = ClientVersion + 1
                                WHERE
                                    ID IN @pageIDList";
                // DateTime.Now is read again for every partition, so rows updated in different
                // batches can carry slightly different DateModified values.
                DTOMacro.Execute(scopeInstance, strSQLCmd, new { LastModified = DateTime.Now, pageIDList = enumPartition.Select(p => p.PageID) });
            }
        }
    }
}
