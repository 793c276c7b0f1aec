/*
 * Clears each given link's default-type log entries and then records that the clearing happened.
 * The steps run inside storage opened from the exchange and a large link update scope. ClearLog
 * removes only LogType.Default entries. AddLog then writes a fresh "History cleared." entry to
 * every link. The result message reports how many links were in the input list.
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
    class DeleteLinksLogParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        /// <summary>
        /// Each link here has its log cleared and then gets one new entry.
        /// </summary>
        public List<LinkURL> PageIDs { get; set; }
    }

    public class DeleteLinksLogResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        /// <summary>
        /// Only the link detail view (LinkView) needs refreshing after a log change.
        /// </summary>
        public Constant.DisplayElements Elements => Constant.DisplayElements.LinkView;
    }

    class DeleteLinksLogAction : IAsynAction<DeleteLinksLogParams, DeleteLinksLogResult>
    {
        #region IAsynAction<DeleteLinksLogParams, DeleteLinksLogResult> Members

        public void Initialise(Monitor<DeleteLinksLogParams, DeleteLinksLogResult> monitor)
        {
            monitor.SetMessageTemplate("Clear Link Log: <%Status%>");
        }

        public void Execute(Monitor<DeleteLinksLogParams, DeleteLinksLogResult> monitor)
        {
            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // Clearing must come first. If the order were reversed, ClearLog for
                // LogType.Default would also remove the "History cleared." entry just written.
                using (storage.EnterLargeLinkUpdate())
                {


                    // Clear Log
                    storage.LinkEditStorage.ClearLog(monitor.Parameter.PageIDs, new LogType[] { LogType.Default });

                    // Add log
                    storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LogType.Default, "History cleared.");

                    // The count is the input list's size, for example five links give "Activity
                    // log removed from 5 links".
                    monitor.Result = new DeleteLinksLogResult() { Message = string.Format("Activity log removed from {0} links", monitor.Parameter.PageIDs.Count) };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
