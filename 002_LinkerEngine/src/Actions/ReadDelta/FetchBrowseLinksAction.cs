/*
 * Reads the first LinkCount links of the current navigation selection, with no filter applied. It
 * returns them with the caller's BrowserID echoed back, so a reply can be matched to its request.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange.Export.Common;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Import;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using System.Linq;

namespace Linker.Engine.Actions.ReadDelta
{
    public class FetchBrowseLinksResult
    {
        public List<LinkURL> Links { get; set; }
        public string BrowserID { get; set; }
    }

    class FetchBrowseLinksAction : IAsynAction<FetchBrowseLinksParams, FetchBrowseLinksResult>
    {
        public void Initialise(Monitor<FetchBrowseLinksParams, FetchBrowseLinksResult> monitor)
        {
            // Status is a placeholder inside the template.
            monitor.SetMessageTemplate("Check Links: <%Status%>");
        }

        public void Execute(Monitor<FetchBrowseLinksParams, FetchBrowseLinksResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                ILinkViewFetch linkViewFetch = null;
                List<LinkURL> linksUpdate = null;

                // Folder, Tags and Construct get dedicated fetchers. Any other view type falls to
                // the open-type fetcher, where a null OpenType becomes the enum's default value.
                switch (monitor.Parameter.Selection.SourceType)
                {
                    case Navigation.ViewType.Folder:
                        linkViewFetch = linkerStorage.CreateLinkViewFetchFolder(monitor.Parameter.Selection.Folder, null);
                        break;

                    case Navigation.ViewType.Tags:
                        linkViewFetch = linkerStorage.CreateLinkViewFetchTags(monitor.Parameter.Selection.Tags, null);
                        break;

                    case Navigation.ViewType.Construct:
                        linkViewFetch = linkerStorage.CreateLinkViewFetchConstruct(null);
                        break;

                    default:
                        linkViewFetch = linkerStorage.CreateLinkViewFetchOpen(monitor.Parameter.Selection.OpenType.GetValueOrDefault(), null);
                        break;
                }

                // ToList materialises the links while storage and the large update are still open.
                linksUpdate = linkViewFetch.FetchTopURLs(monitor.Parameter.LinkCount).ToList();

                monitor.Result = new FetchBrowseLinksResult()
                {
                    Links = linksUpdate,
                    BrowserID = monitor.Parameter.BrowserID
                };
            }
        }

        public void Abandon()
        {
        }
    }
}
