/*
 * Moves or copies a list of links to their site's location. MoveLinkHelper receives a selector
 * that picks edit.Site.Path as each link's new address, along with the edit, folder and tag
 * storages. The Move flag is passed through unchanged. All the work runs inside storage opened
 * from the exchange and a large link update scope. Afterwards every input link is logged. The
 * result returns the links the helper yielded, with their count.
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
    class LinksMakeDomainParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public List<LinkURL> Links { get; set; }
        /// <summary>
        /// Passed straight to MoveLinkHelper.MoveLinks. This action does not check it.
        /// </summary>
        public bool Move { get; set; }
    }

    public class LinksMakeDomainResult : IRefreshResult, IMessageResult
    {
        public List<LinkURL> Links { get; set; }
        public string Message { get; set; }

        public Constant.DisplayElements Elements => Constant.DisplayElements.LinkList;
    }

    class LinksMakeDomainAction : IAsynAction<LinksMakeDomainParams, LinksMakeDomainResult>
    {
        #region IAsynAction<LinksMakeDomainParams, LinksMakeDomainResult> Members

        public void Initialise(Monitor<LinksMakeDomainParams, LinksMakeDomainResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        public void Execute(Monitor<LinksMakeDomainParams, LinksMakeDomainResult> monitor)
        {
            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {

                    // ToList fully enumerates the helper's sequence while the storage and update
                    // scope are still open.
                    List<LinkURL> lstLinksMoved = MoveLinkHelper.MoveLinks(monitor.Parameter.Links, (edit) => { return edit.Site.Path; }, monitor.Parameter.Move, storage.LinkEditStorage, storage.LinkFolderStorage, storage.LinkTagStorage).ToList();
                    // Logs every input link, while the message below counts only lstLinksMoved, so
                    // the two numbers can differ.
                    storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LogType.Default, "Changed to site location.");

                    // Links is returned so the list display (LinkList) can refresh the changed
                    // entries.
                    monitor.Result = new LinksMakeDomainResult() { Links = lstLinksMoved, Message = string.Format("{0} links changed to their site location", lstLinksMoved.Count) };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
