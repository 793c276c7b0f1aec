/*
 * Runs automatic filing over a set of links and reports what changed so the display can refresh.
 * Execute opens link storage and holds one large-update scope for the whole pass. Each link is
 * reopened and handed to the FilerExecutor together with one shared ContextLocation. Links the
 * executor reports as processed are marked modified and logged as a batch. The folder and tag
 * counts the location gathers decide which display areas the result asks to refresh.
 */
using System.Collections.Generic;
using System.Linq;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.AutoFile;
using Linker.Engine.Constant;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.Automated
{
    /// <summary>
    /// Input for one filing run; a null Links list means every link in storage is processed.
    /// </summary>
    class AutoFileLinksParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public FilerExecutor FilerExecutor { get; set; }
        public List<LinkURL> Links { get; set; }
        public bool ManualStart { get; set; }
    }

    /// <summary>
    /// Tells the caller which display areas to refresh and which links changed, plus an optional
    /// status message.
    /// </summary>
    public class AutoFileLinksResult : Interfaces.IRefreshResult, Interfaces.IRefreshResultLink, Interfaces.IMessageResult
    {
        public string Message { get; set; }

        public Constant.DisplayElements Elements { get; set; }
        public ILinkID[] LinkUrls { get; set; }
        Constant.DisplayElements Interfaces.IRefreshResultLink.Elements => Elements;
    }

    class AutoFileLinksAction : IAsynAction<AutoFileLinksParams, AutoFileLinksResult>
    {
        public void Initialise(Monitor<AutoFileLinksParams, AutoFileLinksResult> monitor)
        {
            monitor.SetMessageTemplate("Auto File Links: <%Status%>");
        }

        public void Execute(Monitor<AutoFileLinksParams, AutoFileLinksResult> monitor)
        {
            // Collects only the links the filer actually processed; these are the ones marked
            // modified, logged and returned.
            var fileLinks = new List<LinkURL>();
            Constant.DisplayElements elements = Constant.DisplayElements.LinkList | Constant.DisplayElements.LinkView;
            var linkList = monitor.Parameter.Links;
            FilerExecutor filterExecutor;

            // Set before the null check so an early return still leaves a non-null result, with no
            // links and no message.
            monitor.Result = new AutoFileLinksResult();

            filterExecutor = monitor.Parameter.FilerExecutor;
            if (filterExecutor == null)
            {
                return;
            }

            using (IWebLynxStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                // Fetch all if none are provided.
                if (linkList == null)
                {
                    linkList = linkerStorage.CreateLinkViewFetchOpen(OpenType.All, null).FetchAllURLs().ToList();
                }

                // One location is shared by every ProcessLink call, so its NewFolderCount and
                // NewTagCount total the whole run.
                var location = new ContextLocation(linkerStorage);

                foreach (var linkIDLoad in linkList)
                {
                    var linkReal = linkerStorage.LinkEditStorage.OpenLink(linkIDLoad.URL);
                    // A link that no longer opens (null) is skipped rather than failing the run.
                    if (linkReal != null && filterExecutor.ProcessLink(location, linkReal))
                    {
                        fileLinks.Add(linkIDLoad);
                    }
                }

                // Display any folders and tags if created during the filing.
                if (location.NewFolderCount > 0)
                {
                    elements |= Constant.DisplayElements.Folders;
                }
                if (location.NewTagCount > 0)
                {
                    elements |= Constant.DisplayElements.Tags;
                }

                // Runs inside the large-update scope, so the modified marks and log entries are
                // written with the filing changes.
                linkerStorage.LinkEditStorage.UpdateLinksModified(fileLinks);
                linkerStorage.LinkEditStorage.AddLog(fileLinks, Linker.Storage.Contract.Constant.LogType.Information, "Auto filed.");
            }

            monitor.Result = new AutoFileLinksResult()
            {
                Elements = elements,
                LinkUrls = fileLinks.ToArray(),
                Message = monitor.Parameter.ManualStart ? $"Auto Filing: {fileLinks?.Count} links of {linkList?.Count} processed" : null
            };
        }

        public void Abandon()
        {
        }
    }
}
