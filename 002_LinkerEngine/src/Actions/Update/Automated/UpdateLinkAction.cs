/*
 * Stores the outcome of an online page check. Inside a large-update scope, Execute opens or
 * creates the link for the checked URL, maps the page info onto it, saves it with retries, then
 * adds meta, replaces content when present, writes a log entry and resets the loading status. The
 * result names the link so the list, view and content displays can refresh, or holds null when no
 * link could be opened or created.
 */
using Linker.Engine.Actions.Shared;
using Linker.Engine.Constant;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using Linker.Engine.Mapper;

namespace Linker.Engine.Actions.Update.Automated
{
    internal class UpdateLinkAction : IAsynAction<UpdateLinkParams, UpdateLinkResult>
    {
        #region Async Members

        public void Initialise(Monitor<UpdateLinkParams, UpdateLinkResult> monitor)
        {
            monitor.SetMessageTemplate("Link Update: <%Status%>");
        }

        public void Execute(Monitor<UpdateLinkParams, UpdateLinkResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    // created reports whether the link was new, which selects the log entry
                    // written below.
                    var linkEdit = linkerStorage.LinkEditStorage
                        .OpenCreateLink(monitor.Parameter.PageInfo.PageUrl, out var created);
                    
                    if (linkEdit != null)
                    {
                        //Online Information
                        LinkEditMapper.UpdateOnlineInformation(linkEdit, monitor.Parameter.PageInfo,
                            monitor.Parameter.Overwrite);

                        //Sync Offline to Online
                        LinkEditMapper.SyncOfflineInformation(linkEdit, monitor.Parameter.Overwrite);

                        //Saved location
                        LinkEditMapper.UpdateOnlineLocation(linkEdit, monitor.Parameter.PageInfo.ResponseUrl, 
                            monitor.Parameter.PageInfo.HeadDetected);

                        // The three mapping steps above (online details, offline sync, saved
                        // location) must all run before this save so the stored record contains
                        // them; the save is retried up to four times.
                        RetryHelper.Execute(() => linkerStorage.LinkEditStorage.SaveLink(linkEdit));

                        // Meta is added only after the link has been saved.
                        linkerStorage.LinkEditStorage.AddMeta(linkEdit, 
                            OnlineMetaMapper.ToOnlineMeta(linkEdit, monitor.Parameter.PageInfo));

                        // Content is replaced only when the page info carries HTML; a null value
                        // keeps whatever content is already stored.
                        if (monitor.Parameter.PageInfo.ContentHTML != null)
                        {
                            linkerStorage.LinkEditStorage.UpdateContent(linkEdit,
                                monitor.Parameter.PageInfo.ContentHTML);
                        }

                        if (created)
                        {
                            linkerStorage.LinkEditStorage.AddLog(linkEdit, LogType.Created, "Created from Online check");
                        }
                        else
                        {
                            linkerStorage.LinkEditStorage.AddLog(linkEdit, LogType.Updated, "Updated from Online check");
                        }

                        // The loading status is reset last, after every write for this link.
                        linkerStorage.ResetLoadingStatus(linkEdit);
                    }

                    // LinkUrls is null when no link could be opened or created, otherwise a
                    // single-element array holding the updated link.
                    monitor.Result = new UpdateLinkResult
                    {
                        LinkUrls = linkEdit == null
                            ? null
                            : new ILinkID[] {new LinkURL(linkEdit)}
                    };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
