/*
 * Extension methods that copy the results of an online check onto a LinkEdit.
 * UpdateOnlineInformation fills the page and site online records from a PageInfo.
 * UpdateOnlineLocation splits a URL into site and page paths. SyncOfflineInformation copies online
 * names and descriptions into the offline page and site fields. EnsureOnline is called before any
 * online record is written, and UpdateOnlineInformation removes metadata keys it has consumed from
 * the PageInfo.
 */
using System;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace Linker.Engine.Mapper
{
    #region class LinkEditMapper
    /// <summary>
    /// This maps to and from LinkEdit
    /// </summary>
    public static class LinkEditMapper
    {
        #region public static method UpdateOnlineInformation
        /// <summary>
        /// This extension updates <see cref="LinkEdit"/> values for site,page and online states
        /// </summary>
        /// <param name="linkEdit"></param>
        /// <param name="pageInfo"></param>
        /// <param name="bOverwrite">true to overwrite existing, false if not</param>
        /// <returns>linkEdit or null if linkEdit is null</returns>
        public static LinkEdit UpdateOnlineInformation(this LinkEdit linkEdit, PageInfo pageInfo, bool bOverwrite)
        {
            // ? Validation
            if (linkEdit == null)
            {
                // A null LinkEdit returns null without touching pageInfo, so its metadata keys are
                // not removed in that case.
                return null;
            }

            // Ensure
            linkEdit.EnsureOnline();

            // Page
            linkEdit.PageOnline.OnlineStatus = pageInfo.PageStatus;
            // Status and check date are written for every outcome, so an offline result still
            // records when the check happened.
            linkEdit.PageOnline.DateLastCheck = pageInfo.DateLastCheck;

            if (pageInfo.PageStatus == OnlineState.Online)
            {
                if (pageInfo.HeadDetected)
                {
                    // Page/Site Names
                    linkEdit.PageOnline.Name = pageInfo.PageName;
                    linkEdit.PageOnline.Description = pageInfo.MetaData.GetValue("description");
                    // If the description meta value is blank, the distribution value is used
                    // instead, and that key is then removed from pageInfo.
                    if (string.IsNullOrWhiteSpace(linkEdit.PageOnline.Description))
                    {
                        linkEdit.PageOnline.Description = pageInfo.MetaData.GetValue("distribution");
                        pageInfo.MetaData.Remove("distribution");
                    }
                }

                // Content type
                linkEdit.PageOnline.ContentType = pageInfo.ContentType;
            }

            // Site
            linkEdit.SiteOnline.OnlineStatus = pageInfo.SiteStatus;
            if (pageInfo.SiteStatus == OnlineState.Online)
            {
                if (pageInfo.HeadDetected)
                {
                    // Icon
                    string strIcon = pageInfo.LinkData.GetValue("icon");
                    // Without bOverwrite, the icon is still replaced whenever the new path
                    // differs, ignoring case; bOverwrite only adds the case where they match. For
                    // example, an old path "a/Icon.ico" and a new one "A/icon.ico" keep the old
                    // path and its IconStatus unless bOverwrite is true.
                    if (bOverwrite || string.Compare(linkEdit.SiteOnline.IconPath, strIcon, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        linkEdit.SiteOnline.IconPath = strIcon;
                        linkEdit.SiteOnline.IconStatus = IconOnlineState.Unknown;
                    }

                    // Site name
                    linkEdit.SiteOnline.Name = pageInfo.MetaData.GetValue("site_name");
                }

                // Load time
                linkEdit.PageOnline.LoadTime = pageInfo.PageLoadTime;
            }

            // Remove
            pageInfo.MetaData.Remove("description");
            // These keys are removed whatever the online states were, so later readers of
            // pageInfo.MetaData no longer see them.
            pageInfo.MetaData.Remove("site_name");

            return linkEdit;
        }
        #endregion

        #region public static method UpdateOnlineLocation
        /// <summary>
        /// This extension updates <see cref="LinkEdit"/> values for site,page
        /// </summary>
        /// <param name="linkEdit"></param>
        /// <param name="strOnlineURL"></param>
        /// <param name="updateIcon">true to update icon, false to not</param>
        public static void UpdateOnlineLocation(this LinkEdit linkEdit, string strOnlineURL, bool updateIcon)
        {
            // Ensure
            LinkURL linkURL = LinkURL.TryParse(strOnlineURL);
            // A URL that LinkURL.TryParse rejects leaves the LinkEdit untouched, without even
            // creating the online records.
            if (linkURL != null)
            {
                linkEdit.EnsureOnline();
                linkEdit.SiteOnline.URL = linkURL.SitePath;
                linkEdit.PageOnline.Path = linkURL.PagePath;

                // Icon
                if (updateIcon && string.IsNullOrEmpty(linkEdit.SiteOnline.IconPath))
                {
                    // A missing icon path defaults to the site path plus "/favicon.ico", so a
                    // SitePath of "s" gives "s/favicon.ico". The status is reset so the new icon
                    // is treated as unchecked.
                    linkEdit.SiteOnline.IconPath = linkURL.SitePath + @"/favicon.ico";
                    linkEdit.SiteOnline.IconStatus = IconOnlineState.Unknown;
                }
            }
        }
        #endregion

        #region public static method SyncOfflineInformation
        /// <summary>
        /// This extension updates offline information from online information
        /// </summary>
        /// <param name="linkEdit"></param>
        /// <param name="bOverwrite">true to overwrite existing, false to not</param>
        public static void SyncOfflineInformation(this LinkEdit linkEdit, bool bOverwrite)
        {
            if (linkEdit.PageOnline != null)
            {
                // Ensure
                if (bOverwrite || string.IsNullOrEmpty(linkEdit.Page.Name))
                {
                    // The page name and description are copied only into empty fields unless
                    // bOverwrite is set, and with bOverwrite an empty online value replaces the
                    // existing one.
                    linkEdit.Page.Name = linkEdit.PageOnline.Name;
                }
                if (bOverwrite || string.IsNullOrEmpty(linkEdit.Page.Description))
                {
                    linkEdit.Page.Description = linkEdit.PageOnline.Description;
                }
            }

            // Site
            if (linkEdit.SiteOnline != null)
            {
                if (bOverwrite || string.IsNullOrEmpty(linkEdit.Site.Description))
                {
                    // The offline site description is filled from the online site name, because
                    // that name is the only site value read from the online record here.
                    linkEdit.Site.Description = linkEdit.SiteOnline.Name;
                }
            }
        }
        #endregion
    }
    #endregion
}
