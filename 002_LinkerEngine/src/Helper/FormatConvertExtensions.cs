using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;

namespace Linker.Engine.Helper
{
    /// <summary>
    /// Extensions to provide serialisation of LinkEx to objects for conversions between exchange
    /// </summary>
    public static class FormatConvertExtensions
    {
        /// <summary>
        /// Update a link with additional data found from the exchange
        /// </summary>
        /// <param name="linkExSource">Exchange link with additional information</param>
        /// <param name="linkEditTarget">Link to update</param>
        public static void UpdateLink(this LinkEx linkExSource, LinkEdit linkEditTarget)
        {
            // Update the link information
            if (!string.IsNullOrEmpty(linkExSource.Name))
            {
                // An empty exchange name leaves the existing page name in place.
                linkEditTarget.Page.Name = linkExSource.Name;
            }

            // Only IDs present in the metadata are applied. Fields with no entry keep their
            // current values.
            if (linkExSource.MetaData.Count > 0)
            {
                LinkExMeta metaData = linkExSource.MetaData;
                // PageNote, PageContent and any other ID not listed below are ignored here.
                foreach (MetaID metaID in metaData)
                {
                    switch (metaID)
                    {
                        case MetaID.SiteDescription:
                            // Each case passes GetValue a fallback of the field's type: empty
                            // text, 0 or null.
                            linkEditTarget.Site.Description = metaData.GetValue(metaID, string.Empty);
                            break;
                        case MetaID.SiteRating:
                            linkEditTarget.Site.Rating = metaData.GetValue(metaID, 0);
                            break;
                        case MetaID.PageDescription:
                            linkEditTarget.Page.Description = metaData.GetValue(metaID, string.Empty);
                            break;
                        case MetaID.PageRating:
                            linkEditTarget.Page.Rating = metaData.GetValue(metaID, 0);
                            break;
                        case MetaID.PageExpires:
                            // The two date cases spell the nullable type differently, but both ask
                            // for DateTime? with a null fallback.
                            linkEditTarget.Page.DateExpires = metaData.GetValue<DateTime?>(metaID, (DateTime?)null);
                            break;
                        case MetaID.PageLastClick:
                            linkEditTarget.Page.DateLastClick = metaData.GetValue(metaID, (DateTime?)null);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Import link information from the link into the exchange, enables information not normally supported to be defined for the link exchange
        /// </summary>
        /// <param name="linkExTarget">Link exchange to update data to</param>
        /// <param name="linkEditSource">Link containing edit items</param>
        public static void ImportLink(this LinkEx linkExTarget, LinkEdit linkEditSource)
        {
            // Transfer the default items from the link
            if (!string.IsNullOrEmpty(linkEditSource.Page.Name))
            {
                linkExTarget.Name = linkEditSource.Page.Name;
            }

            // Only non-empty, positive or non-null values are written, so an unset field creates
            // no entry and existing entries for it stay as they are.
            if (!string.IsNullOrEmpty(linkEditSource.Site.Description))
            {
                linkExTarget.MetaData.SetValue(MetaID.SiteDescription, linkEditSource.Site.Description);
            }

            // Round trip: a rating of 0 is not exported, so UpdateLink from this exchange leaves
            // the target's rating as it was instead of resetting it.
            if (linkEditSource.Site.Rating > 0)
            {
                linkExTarget.MetaData.SetValue(MetaID.SiteRating, linkEditSource.Site.Rating);
            }

            if (!string.IsNullOrEmpty(linkEditSource.Page.Description))
            {
                linkExTarget.MetaData.SetValue(MetaID.PageDescription, linkEditSource.Page.Description);
            }

            if (linkEditSource.Page.Rating > 0)
            {
                linkExTarget.MetaData.SetValue(MetaID.PageRating, linkEditSource.Page.Rating);
            }

            if (linkEditSource.Page.DateExpires != null)
            {
                linkExTarget.MetaData.SetValue(MetaID.PageExpires, linkEditSource.Page.DateExpires);
            }

            if (linkEditSource.Page.DateLastClick != null)
            {
                linkExTarget.MetaData.SetValue(MetaID.PageLastClick, linkEditSource.Page.DateLastClick);
            }
        }

        /// <summary>
        /// Convert a link edit data into exchange record
        /// </summary>
        /// <param name="linkEdit">Link edit to convert</param>
        /// <returns>Exchange link from link edit parameter</returns>
        public static LinkEx ToLinkExchange(this LinkEdit linkEdit)
        {
            LinkEx linkEx = new LinkEx(linkEdit.URL);
            // The URL goes in through the constructor. The name and metadata are copied by
            // ImportLink.
            linkEx.ImportLink(linkEdit);
            return linkEx;
        }

        /// <summary>
        /// Convert a link note data into exchange record
        /// </summary>
        /// <param name="linkNote">Link note to convert</param>
        /// <returns>Exchange link from link note parameter</returns>
        public static LinkEx ToLinkExchange(this LinkNote linkNote)
        {
            LinkEx linkEx = new LinkEx(linkNote.URL, linkNote.Name);
            // The note is stored even when empty or null, unlike ImportLink, which skips empty
            // values.
            linkEx.MetaData.SetValue(MetaID.PageNote, linkNote.Note);
            return linkEx;
        }

        /// <summary>
        /// Convert link notes into exchange links
        /// </summary>
        /// <param name="enumLinkNotes">Link edit data with content to convert</param>
        /// <returns>Enumeration of exchange link records which can be used to perform a find and update operation</returns>
        public static IEnumerable<LinkEx> ToLinkExchange(this IEnumerable<LinkNote> enumLinkNotes)
        {
            // Deferred: each note is converted only as the result is enumerated, and the source is
            // enumerated again on every pass.
            foreach (LinkNote linkNote in enumLinkNotes)
            {
                yield return linkNote.ToLinkExchange();
            }
        }

        /// <summary>
        /// Convert a link content data into exchange record
        /// </summary>
        /// <param name="linkContent">Link content to convert</param>
        /// <returns>Exchange link from link content parameter</returns>
        public static LinkEx ToLinkExchange(this LinkContent linkContent)
        {
            LinkEx linkEx = new LinkEx(linkContent.URL, linkContent.Name);
            // The content HTML is stored as-is under PageContent. AsText does not output it.
            linkEx.MetaData.SetValue(MetaID.PageContent, linkContent.ContentHTML);
            return linkEx;
        }

        /// <summary>
        /// Convert link contents into exchange links
        /// </summary>
        /// <param name="enumLinkContent">Link content data to convert</param>
        /// <returns>Enumeration of exchange link records which can be used to perform a find and update operation</returns>
        public static IEnumerable<LinkEx> ToLinkExchange(this IEnumerable<LinkContent> enumLinkContent)
        {
            foreach (LinkContent linkContent in enumLinkContent)
            {
                yield return linkContent.ToLinkExchange();
            }
        }
    }
}
