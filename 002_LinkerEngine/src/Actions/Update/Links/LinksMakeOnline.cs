/*
 * Moves or copies a list of links to their online location. It follows the same flow as the
 * site-location action, but with a different target selector. MoveLinkHelper builds each new
 * address from the link's online site URL followed by its online page path. Everything runs inside
 * storage opened from the exchange and a large link update scope. Afterwards every input link is
 * logged, and the result returns the links the helper yielded, with their count.
 */
using Linker.Engine.Actions.Shared;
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

namespace Linker.Engine.Actions.Update.Links
{
    class LinksMakeOnlineParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public List<LinkURL> Links { get; set; }
        /// <summary>
        /// Passed unchanged to MoveLinkHelper.MoveLinks.
        /// </summary>
        public bool Move { get; set; }
    }

    public class LinksMakeOnlineResult : IRefreshResult, IMessageResult
    {
        public List<LinkURL> Links { get; set; }
        public string Message { get; set; }

        public Constant.DisplayElements Elements => Constant.DisplayElements.LinkList;
    }

    class LinksMakeOnlineAction : IAsynAction<LinksMakeOnlineParams, LinksMakeOnlineResult>
    {
        #region IAsynAction<LinksMakeOnlineParams, LinksMakeOnlineResult> Members

        public void Initialise(Monitor<LinksMakeOnlineParams, LinksMakeOnlineResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        public void Execute(Monitor<LinksMakeOnlineParams, LinksMakeOnlineResult> monitor)
        {
            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {

                    // The two parts are joined by plain concatenation with no separator added, so
                    // a site URL "X" and a page path "/p" give "X/p". ToList runs the helper
                    // before the storage is disposed.
                    List<LinkURL> lstLinksMoved = MoveLinkHelper.MoveLinks(monitor.Parameter.Links, (edit) => { return edit.SiteOnline.URL + edit.PageOnline.Path; }, monitor.Parameter.Move, storage.LinkEditStorage, storage.LinkFolderStorage, storage.LinkTagStorage).ToList();
                    // Logs every input link, even though the message counts only those returned by
                    // the helper.
                    storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LogType.Default, "Changed to online location.");

                    // The returned Links let the LinkList display refresh.
                    monitor.Result = new LinksMakeOnlineResult() { Links = lstLinksMoved, Message = string.Format("{0} links changed to their online location", lstLinksMoved.Count) };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
