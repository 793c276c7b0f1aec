/*
 * Deletes a list of links through the link view named by the current source selection: a folder, a
 * set of tags, the construct view, or an open-type view. The storage is opened from the exchange,
 * and a large link update is entered while it is open. Both are disposed by the using blocks, so
 * creating the view, deleting the links and writing the log all happen inside that scope. After
 * the deletes, a single log call records every link. The result carries a count message and names
 * Links as the display element to refresh.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Engine.Model;
using Linker.Engine.Navigation;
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
    class LinksDeleteParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        /// <summary>
        /// SourceType selects which kind of view update is created. Folder, Tags or OpenType then
        /// supplies that view's argument.
        /// </summary>
        public SourceSelection Selection { get; set; }
        /// <summary>
        /// Every link in this list is deleted through the chosen view, and every one is logged.
        /// </summary>
        public List<LinkURL> Links { get; set; }
    }

    public class LinksDeleteResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }

        /// <summary>
        /// Tells refresh consumers which display area this action changes.
        /// </summary>
        public Constant.DisplayElements Elements => Constant.DisplayElements.Links;
    }

    class LinksDeleteAction : IAsynAction<LinksDeleteParams, LinksDeleteResult>
    {
        #region IAsynAction<LinksDeleteParams, LinksDeleteResult> Members

        public void Initialise(Monitor<LinksDeleteParams, LinksDeleteResult> monitor)
        {
            monitor.SetMessageTemplate("Link(s) Delete: <%Status%>");
        }

        public void Execute(Monitor<LinksDeleteParams, LinksDeleteResult> monitor)
        {

            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {


                    // Assigned on every path of the switch below, so it is always set before the
                    // delete loop.
                    Storage.Contract.Interface.Storage.ListView.ILinkViewUpdate linkViewUpdate;

                    // create a view update instance based on source
                    switch (monitor.Parameter.Selection.SourceType)
                    {
                        case ViewType.Folder:
                            linkViewUpdate = storage.CreateLinkViewUpdateFolder(monitor.Parameter.Selection.Folder);
                            break;
                        case ViewType.Tags:
                            linkViewUpdate = storage.CreateLinkViewUpdateTags(monitor.Parameter.Selection.Tags);
                            break;
                        case ViewType.Construct:
                            linkViewUpdate = storage.CreateLinkViewUpdateConstruct();
                            break;
                        default:
                            // Catches every SourceType other than Folder, Tags and Construct. A
                            // null OpenType becomes the enum's default value through
                            // GetValueOrDefault.
                            linkViewUpdate = storage.CreateLinkViewUpdateOpen(monitor.Parameter.Selection.OpenType.GetValueOrDefault());
                            break;
                    }


                    // Each delete goes through the view chosen above, so the source type decides
                    // what "delete" applies to.
                    foreach (LinkURL id in monitor.Parameter.Links)
                    {
                        linkViewUpdate.DeleteLink(id);
                    }

                    // Runs once, after all deletes, and logs the whole input list.
                    storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LogType.Delete, "Link deleted.");

                    // The count is the size of the input list, not a number reported by storage.
                    // For example, three entries give "3 links deleted".
                    monitor.Result = new LinksDeleteResult() { Message = string.Format("{0} links deleted", monitor.Parameter.Links.Count) };
                }
            }
        }

        /// <summary>
        /// Nothing happens here. Execute's using blocks already dispose the storage and the update
        /// scope.
        /// </summary>
        public void Abandon()
        {
        }

        #endregion
    }
}
