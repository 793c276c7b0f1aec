/*
 * Clears the stored page information for the given links and then logs that it was cleared.
 * ClearMeta and AddLog both run inside storage opened from the exchange and a large link update
 * scope, with the clearing done before the log entry. Log history is not touched here; only
 * metadata is cleared. The result message reports the size of the input list.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Constant = Linker.Engine.Constant;

namespace Linker.Engine.Actions.Update.LinksContent
{
    class DeleteLinksMetaParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        /// <summary>
        /// Every link in this list has its metadata cleared and gets one log entry.
        /// </summary>
        public List<LinkURL> PageIDs { get; set; }
    }

    public class DeleteLinksMetaResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        /// <summary>
        /// Refreshes the link detail view, where page information is shown.
        /// </summary>
        public Constant.DisplayElements Elements => Constant.DisplayElements.LinkView;
    }

    class DeleteLinksMetaAction : IAsynAction<DeleteLinksMetaParams, DeleteLinksMetaResult>
    {
        #region IAsynAction<DeleteLinksMetaParams, DeleteLinksMetaResult> Members

        public void Initialise(Monitor<DeleteLinksMetaParams, DeleteLinksMetaResult> monitor)
        {
            monitor.SetMessageTemplate("Clear Link Meta: <%Status%>");
        }

        public void Execute(Monitor<DeleteLinksMetaParams, DeleteLinksMetaResult> monitor)
        {
            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // The log entry is added after clearing, and ClearMeta only affects metadata, so
                // the entry survives.
                using (storage.EnterLargeLinkUpdate())
                {
                    // Clear Meta
                    storage.LinkEditStorage.ClearMeta(monitor.Parameter.PageIDs);

                    // Add log
                    storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LogType.Default, "Page information cleared.");

                    // Count() on a List returns the same value as its Count property.
                    monitor.Result = new DeleteLinksMetaResult() { Message = string.Format("Page information removed from {0} links", monitor.Parameter.PageIDs.Count()) };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
