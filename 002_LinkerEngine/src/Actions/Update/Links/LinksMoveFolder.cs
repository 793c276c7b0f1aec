/*
 * Adds a list of links to a destination folder and can optionally take them out of where they
 * were. The source path is resolved into a data target, and the destination is a folder data
 * target; both use the same open storage. For each link there are three cases. With Move and
 * Consolidate, the page's folders are removed and then the link is added to the destination. With
 * Move alone, the link is added and then deleted from the source's link view, when one exists.
 * Without Move, the link is only added. Each link gets its own log entry, and the result message
 * summarises the whole run.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange;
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
    class LinksMoveFolderParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public List<LinkURL> LinksMove { get; set; }
        /// <summary>
        /// Only used to delete links when Move is true and Consolidate is false.
        /// </summary>
        public string PathSource { get; set; }
        public string FolderDest { get; set; }
        public bool Move { get; set; }
        /// <summary>
        /// Takes effect only together with Move. Without Move it is ignored.
        /// </summary>
        public bool Consolidate { get; set; }
    }

    public class LinksMoveFolderResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        /// <summary>
        /// Both the folder tree and the link list are refreshed, because folder membership changes.
        /// </summary>
        public Constant.DisplayElements Elements => Constant.DisplayElements.Folders | Constant.DisplayElements.LinkList;
    }

    class LinksMoveFolderAction : IAsynAction<LinksMoveFolderParams, LinksMoveFolderResult>
    {
        #region IAsynAction<LinksMoveFolderParams, LinksMoveFolderResult> Members

        public void Initialise(Monitor<LinksMoveFolderParams, LinksMoveFolderResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        public void Execute(Monitor<LinksMoveFolderParams, LinksMoveFolderResult> monitor)
        {

            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {


                    // The source is resolved even in modes that never delete from it.
                    Engine.Exchange.Import.Target.DataTarget targetSource = ExchangeProcessor.ResolveDataTarget(storage, monitor.Parameter.PathSource);
                    Engine.Exchange.Import.Target.DataTargetFolder targetDest = new Engine.Exchange.Import.Target.DataTargetFolder(storage, monitor.Parameter.FolderDest);

                    foreach (LinkURL url in monitor.Parameter.LinksMove)
                    {

                        // Removal happens before the add below, so the add to the destination is
                        // not undone by this call.
                        if (monitor.Parameter.Move && monitor.Parameter.Consolidate)
                        {
                            storage.LinkFolderStorage.RemoveFolders(url.PageID);
                        }

                        // Add to folder
                        targetDest.LinkViewStorage.AddLink(url);

                        // remove from original if move
                        if (monitor.Parameter.Move && !monitor.Parameter.Consolidate && targetSource.LinkViewStorage != null)
                        {
                            // Skipped when the source target has no link view. In that case a move
                            // only adds the link to the destination.
                            targetSource.LinkViewStorage.DeleteLink(url);
                        }

                        // The log text says "moved" or "added" depending only on Move, not on
                        // whether a source delete actually happened.
                        storage.LinkEditStorage.AddLog(url, LogType.Default, "Link " + (monitor.Parameter.Move ? "moved" : "added") + " to " + targetDest.FolderTarget.Name);
                    }

                    // Counts the input list, for example "4 links moved to Archive".
                    monitor.Result = new LinksMoveFolderResult() { Message = string.Format("{0} links {1} to {2}", monitor.Parameter.LinksMove.Count, monitor.Parameter.Move ? "moved" : "added", targetDest.FolderTarget.Name) };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
