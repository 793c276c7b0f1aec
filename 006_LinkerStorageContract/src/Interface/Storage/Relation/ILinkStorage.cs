using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;

namespace Linker.Storage.Contract.Interface.Storage.Relation
{
    /// <summary>
    /// A link to a web page
    /// </summary>
    public interface ILinkStorage
    {
        /// <summary> Non-text edits </summary>
        LinkEdit OpenLink(string strURL);

        /// <summary> Non-text edits </summary>
        LinkEdit OpenLink(ILinkID linkUrl);

        /// <summary> Non-text edits </summary>
        LinkEdit OpenCreateLink(string strURL, out Boolean linkCreated);

        /// <summary> Non-text edits </summary>
        LinkEdit OpenCreateLink(ILinkID linkUrl, out Boolean linkCreated);

        /// <summary> Non-text edits </summary>
        void SaveLink(LinkEdit linkSave);

        /// <summary> Non-text edits </summary>
        void DeleteLink(ILinkID linkUrl);

        /// <summary> Just set/delete page rating </summary>
        void UpdateLinkPageRating(ILinkID linkUrl, Int32? intRating);

        /// <summary> Just set/delete page rating </summary>
        void UpdateLinkPageRating(IEnumerable<ILinkID> linkUrls, Int32? intRating);

        /// <summary> Just set/delete site rating </summary>
        void UpdateLinkSiteRating(ILinkID linkUrl, Int32? intRating);

        /// <summary> Just set/delete site rating </summary>
        void UpdateLinkSiteRating(IEnumerable<ILinkID> linkUrls, Int32? intRating);

        /// <summary> Used by in/out sync </summary>
        void UpdateLinksModified(IEnumerable<ILinkID> enumLinks); // In/Out Sync

        /// <summary> Update all links of the tag </summary>
        void UpdateLinksModified(IEnumerable<Tag> enumTags);

        /// <summary> Update all links of the folder </summary>
        void UpdateLinksModified(IEnumerable<Folder> enumFolders);

        /* ---------------------- Update Link to Page for Multiple Instances ---------------------- */

        // Ensures proper handling request for add an entry to a Link to Page, but it already exists, so it is just updated (idempotent operations)

        /* --------------- Table Stores --------------- */

        // Whenever a page is checked,
        //  the store ID is incremented to ensure no out/in sync process does not miss
        //  a link that is checked during a sync process that went
        Int64? FetchLastChangeID(ILinkID linkUrl);

        /* ---------------------- Source Page State Columns ---------------------- */
        // In sync
        // Called by checker
        /// <summary> Update site icon status </summary>
        void UpdateSiteIcon(string iconPath, Constant.IconOnlineState iconStatus);

        /* ---------------------- Debug Log ---------------------- */

        /// <summary> Useful to see why frequen link checks were checked </summary>
        Int32? FetchCount();

        /// <summary>
        /// Fetch checked link history
        /// </summary>
        List<PageLog> FetchLog(ILinkID linkUrl);

        /// <summary>
        /// Save checked link history
        /// </summary>
        void AddLog(ILinkID linkUrl, Constant.LogType logType, string strEntry);

        /// <summary>
        /// Add log entries
        /// </summary>
        void AddLog(IEnumerable<ILinkID> linkUrls, Constant.LogType logType, string strEntry);

        /// <summary>
        /// Clear debug log
        /// </summary>
        void ClearLog(IEnumerable<ILinkID> linkUrls, IEnumerable<Constant.LogType> logTypes);

        /* ---------------------- Table existing (arrays of arrays in single store) to support fast queries and batch updates (similar to SKVP) ---------------------- */

        // In sync
        // Inline (duplicate, not overrides) notes of server that apply for all pages and not this specific one
        /// <summary> Fetch notes of page or site </summary>
        PageNote FetchNote(ILinkID linkUrl);

        /// <summary> Update page note </summary>
        void UpdateNote(PageNote pageNote);

        /// <summary> Update page note </summary>
        void UpdateNote(LinkNote linkUpdate);

        /// <summary> Update page note </summary>
        void UpdateNote(ILinkID linkUrl, string strNote);
        
        /* ---------------------- Metadata fetch from internet ---------------------- */

        /* --------------- Extracted by automated tool --------------- */

        // Meta data sits in separate table and tool updates it
        /// <summary> Fetch online (remotely grabbed) meta data </summary>
        List<OnlineMeta> FetchMeta(ILinkID linkUrl);

        /// <summary> Add meta tags to a link </summary>
        void AddMeta(ILinkID linkUrl, IEnumerable<OnlineMeta> enumMeta);

        /// <summary> Make room for a new set of meta tags (used if there are too many eexiting ones or this is an update/correction) </summary>
        void ClearMeta(IEnumerable<ILinkID> linkUrls);


        /* --------------- Web Page Content (text, images, etc) --------------- */

        /* --------------- Extracted by automated tool - debug only --------------- */

        // Content for search sits in sparse table and tool updates it
        /// <summary> From an Internet Download </summary>
        OnlineContent FetchContent(ILinkID linkUrl);

        /// <summary> Update not save info of page - debug only </summary>
        void UpdateContent(OnlineContent pageContent);

        /// <summary> Update not save info of page - debug only </summary>
        void UpdateContent(ILinkID linkUrl, string strContent);
    }
}
