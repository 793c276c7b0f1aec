/*
 * Collects the tags used by a set of links into one dictionary keyed by tag ID, summing the page
 * counts of repeated tags. Execute opens a storage session, fetches the tag records for all
 * requested pages and folds them together before the session closes.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Storage.Contract.Model.Composite;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Extensions;
using System;
using System.Collections.Generic;
using Linker.Storage.Contract.Structure;

namespace Linker.Engine.Actions.Read
{
    internal class FetchTagsParams
    {
        public AsyncExchangeRead Exchange { get; set; }

        public List<LinkURL> PageIDs { get; set; }
    }

    public class FetchTagsResult
    {
        #region Properties

        public Dictionary<Guid, LinkTag> Tags { get; set; }

        #endregion
    }

    internal class FetchTagsAction : IAsynAction<FetchTagsParams, FetchTagsResult>
    {
        #region Async Members

        public void Initialise(Monitor<FetchTagsParams, FetchTagsResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link Tags: <%Status%>");
        }

        public void Execute(Monitor<FetchTagsParams, FetchTagsResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // Records that share a TagID collapse into one entry, with the repeated record's
                // PageCount added to the one already stored; for example, two records for the same
                // tag with counts 2 and 3 give a single entry with 5.
                var dictLinkTags = linkerStorage.LinkListTagStorage.FetchTags(monitor.Parameter.PageIDs)
                                                .ToDictionaryMerge(linkTag => linkTag.TagID,
                                                    (from, to) => { to.PageCount += from.PageCount; });

                monitor.Result = new FetchTagsResult {Tags = dictLinkTags};
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
