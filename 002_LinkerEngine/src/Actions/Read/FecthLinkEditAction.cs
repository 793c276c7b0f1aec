/*
 * Loads one stored link for editing, with its note, folder paths, tag names, meta and icon, in one
 * storage session. Execute follows the same pattern as the plain link fetch: the result is always
 * created, and extras are filled only when the link exists and the matching flag is set. Unlike
 * that fetch, it returns tags as plain names, adds the page note and omits the log.
 */
using System.Collections.Generic;
using System.Linq;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Navigation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;

namespace Linker.Engine.Actions.Read
{
    /// <summary>
    /// There is no constructor, so both flags default to false and callers must set IncludeExtras
    /// and IncludeIcon explicitly to get anything beyond the link.
    /// </summary>
    internal class FecthLinkEditParams
    {
        public AsyncExchangeRead Exchange { get; set; }

        public LinkURL LinkUrl { get; set; }

        public bool IncludeExtras { get; set; }

        public bool IncludeIcon { get; set; }
    }

    public class FecthLinkEditResult
    {
        #region Properties

        public LinkEdit Link { get; set; }

        public PageNote PageNote { get; set; }

        public List<string> ListFolders { get; set; }

        public List<string> ListTags { get; set; }

        public List<OnlineMeta> Meta { get; set; }

        public OnlineIcon Icon { get; set; }

        #endregion
    }

    internal class FecthLinkEditAction : IAsynAction<FecthLinkEditParams, FecthLinkEditResult>
    {
        #region Async Members

        public void Initialise(Monitor<FecthLinkEditParams, FecthLinkEditResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link: <%Status%>");
        }

        public void Execute(Monitor<FecthLinkEditParams, FecthLinkEditResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                var link = linkerStorage.LinkEditStorage.OpenLink(monitor.Parameter.LinkUrl);

                // An unknown URL still gives a result, with Link and every other property null.
                monitor.Result = new FecthLinkEditResult
                {
                    Link = link, PageNote = null, ListFolders = null, ListTags = null, Meta = null, Icon = null
                };

                if (link != null)
                {
                    if (monitor.Parameter.IncludeExtras)
                    {
                        var contextLocation = new ContextLocation(linkerStorage);

                        monitor.Result.PageNote = linkerStorage.LinkEditStorage.FetchNote(link);
                        monitor.Result.ListFolders = contextLocation.FolderLinkStorage
                            .FetchFolderIDs(link.Page.ID).Select(id => contextLocation.GetFolderPath(id)).ToList();
                        // Each tag ID is resolved one at a time through GetTag and only its Name
                        // is kept, so ListTags holds strings rather than tag objects.
                        monitor.Result.ListTags = contextLocation.TagLinkStorage
                            .FetchTagIDs(link.Page.ID).Select(id => contextLocation.GetTag(id).Name).ToList();
                        monitor.Result.Meta = linkerStorage.LinkEditStorage.FetchMeta(link);
                    }

                    // IncludeIcon is checked separately from IncludeExtras, so the icon can be
                    // fetched on its own.
                    if (monitor.Parameter.IncludeIcon)
                    {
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
