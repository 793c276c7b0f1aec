/*
 * Limits the link view's page fetches to pages linked to a fixed set of tags through the TagPage
 * table. The constructor captures the tag IDs once, and each query below binds them as the tagIDs
 * parameter. FetchLastDelete and FetchDeleted read soft-deleted tag links, while the WHERE
 * override keeps only live links before the base clauses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using System.Dynamic;
using System.Text;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Persistence.Model.Lifetime;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace Linker.Storage.Persistence.Storage.LinkView.Fetch
{
    public class LinkViewFetchTags : LinkViewFetch
    {
        private readonly Guid[] _aguidTagID;
        internal LinkViewFetchTags(IScopeConnection scopeConnection, ListFilterQP listFilter, IEnumerable<Tag> tagsOpen)
            : base(scopeConnection, listFilter)
        {
            // The source sequence is enumerated once here, so later changes to it do not affect
            // the queries.
            _aguidTagID = tagsOpen.Select(tag => tag.ID).ToArray();
        }

        public override DateTime? FetchLastDelete()
        {
            dynamic dynParams = new ExpandoObject();
            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT MAX(DateDeleted) FROM TagPage WHERE TagID IN @tagIDs AND DateDeleted IS NOT NULL");
            dynParams.tagIDs = _aguidTagID;

            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                // Returns the latest deletion time among these tags' links.
                return DTOMacro.FetchSingle<DateTime?>(scopeInstance, sql.ToString(), dynParams);
            }
        }

        /// <summary>
        /// This is a lazy iterator, so the scope stays open until the caller finishes enumerating.
        /// </summary>
        public override IEnumerable<long> FetchDeleted(DeltaMonitor deltaMonitor)
        {
            dynamic dynParams = new ExpandoObject();
            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT PageID as ID, DateCreated, DateModified, DateDeleted FROM TagPage WHERE TagID IN @tagIDs AND DateDeleted IS NOT NULL");
            dynParams.tagIDs = _aguidTagID;

            // The comparison is strict: with LastDeleted at 10:00, a row deleted at 10:00 is
            // skipped and one at 10:01 is returned.
            if (deltaMonitor.LastDeleted.HasValue)
            {
                sql.AppendLine(" AND DateDeleted > @dateDeleted");
                dynParams.dateDeleted = deltaMonitor.LastDeleted;
            }

            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (DeletedItemView<long> deletedItemView in DTOMacro.FetchAll<DeletedItemView<long>>(scopeInstance, sql.ToString(), dynParams))
                {
                    // Each row goes to the monitor before its ID is yielded.
                    deltaMonitor.CheckDeleted(deletedItemView);
                    yield return deletedItemView.ID;
                }
            }
        }

        protected override void AddScopeJOINExpression(List<string> sqlLines, bool bNoTags)
        {
            base.AddScopeJOINExpression(sqlLines, bNoTags);
        }

        protected override void AddScopeWHEREExpression(List<string> sqlLines, dynamic dynParams, bool bNoTags)
        {
            // Rows with a DateDeleted are excluded, so only live tag links count.
            sqlLines.Add("Page.ID IN (SELECT PageID FROM TagPage WHERE TagID IN @tagIDs AND DateDeleted IS NULL)");
            dynParams.tagIDs = _aguidTagID;

            // The cast to object makes this call bind statically instead of at run time through
            // dynamic.
            base.AddScopeWHEREExpression(sqlLines, (object)dynParams, bNoTags);
        }
    }
}
