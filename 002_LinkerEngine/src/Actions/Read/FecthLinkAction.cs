/*
 * Loads one stored link by its URL and, depending on two flags, the folders, tags, meta, log and
 * icon attached to it, all within a single storage session opened from the exchange. The async
 * worker calls Initialise to set the status text, then Execute, which fills monitor.Result;
 * Abandon does nothing. After Execute a result always exists, but its Link is null when the URL is
 * not stored, and each extra stays null when the link is missing or the extra was not requested.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using System.Linq;


namespace Linker.Engine.Actions.Read
{
    internal class FetchLinkParams
    {
        #region ctor

        /// <summary>
        /// Defaults turn extras on and the icon off, so a caller that sets only Exchange and
        /// LinkUrl gets folders, tags, meta and log but no icon.
        /// </summary>
        internal FetchLinkParams()
        {
            IncludeExtras = true;
            IncludeIcon = false;
        }

        #endregion //ctor

        #region Properties

        public AsyncExchangeRead Exchange { get; set; }

        public LinkURL LinkUrl { get; set; }

        public bool IncludeExtras { get; set; }

        public bool IncludeIcon { get; set; }

        #endregion
    }

    public class FetchLinkResult
    {
        #region Properties

        public LinkEdit Link { get; set; }

        public List<string> ListFolders { get; set; }

        public List<Tag> ListTags { get; set; }

        public List<OnlineMeta> Meta { get; set; }

        public List<PageLog> Log { get; set; }

        public OnlineIcon Icon { get; set; }

        #endregion
    }

    internal class FetchLinkAction : IAsynAction<FetchLinkParams, FetchLinkResult>
    {
        #region Async Members

        public void Initialise(Monitor<FetchLinkParams, FetchLinkResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link: <%Status%>");
        }

        public void Execute(Monitor<FetchLinkParams, FetchLinkResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                var link = linkerStorage.LinkEditStorage.OpenLink(monitor.Parameter.LinkUrl);

                // The result is created before the null check, so an unknown URL still yields a
                // result with Link and every extra set to null.
                monitor.Result = new FetchLinkResult
                {
                    Link = link, ListFolders = null, ListTags = null, Meta = null, Log = null, Icon = null
                };

                if (link != null)
                {
                    if (monitor.Parameter.IncludeExtras)
                    {
                        // ContextLocation wraps the storage opened above, so it and every fetch
                        // below must run inside the using block.
                        var contextLocation = new ContextLocation(linkerStorage);

                        // Each folder ID the page belongs to is turned into a path string, in the
                        // order FetchFolderIDs returns them.
                        monitor.Result.ListFolders = contextLocation.FolderLinkStorage
                                                                    .FetchFolderIDs(link.Page.ID)
                                                                    .Select(id => contextLocation.GetFolderPath(id))
                                                                    .ToList();
                        monitor.Result.ListTags = contextLocation.TagLinkStorage.FetchTags(link.Page.ID).ToList();
                        monitor.Result.Meta = linkerStorage.LinkEditStorage.FetchMeta(link);
                        monitor.Result.Log = linkerStorage.LinkEditStorage.FetchLog(monitor.Parameter.LinkUrl);
                    }

                    if (monitor.Parameter.IncludeIcon)
                    {
                        // The icon is loaded only when the site has a non-empty icon path;
                        // otherwise Icon stays null even with IncludeIcon set.
                        if (!string.IsNullOrEmpty(link?.SiteOnline?.IconPath))
                        {
                            monitor.Result.Icon = linkerStorage.IconStorage.FetchIcon(link.SiteOnline.IconPath);
                        }
                    }
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
