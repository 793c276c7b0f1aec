/*
 * Copies or moves stored links to new URLs produced by a caller-supplied function, carrying over
 * folders, tags, rating, offline details and notes. MoveLinks is a lazy iterator: nothing is read
 * or written until the caller enumerates it, and each link is fully processed before its new URL
 * is yielded, so stopping early leaves the remaining links untouched. When moveLinks is true, the
 * source link and its folder and tag assignments are removed once the target is written.
 */
using Linker.Engine.Mapper;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage.Location;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Linker.Engine.Actions.Shared
{
    internal static class MoveLinkHelper
    {
        #region class methods

        /// <summary>
        /// A link is skipped without output when it cannot be opened, when linkFrom.Equals(linkTo)
        /// holds, or when the target cannot be opened or created.
        /// </summary>
        public static IEnumerable<LinkURL> MoveLinks(
            IEnumerable<LinkURL> enumLinks,
            Func<Storage.Contract.Model.LinkEdit, String> funcNewLocation,
            bool moveLinks,
            ILinkStorage linkStorage, IFolderLinkStorage folderLinkStorage, ITagLinkStorage tagLinkStorage)
        {
            // One builder is reused for every link and cleared before each note merge.
            var sbNote = new StringBuilder();
            foreach (var linkItem in enumLinks)
            {
                var linkFrom = linkStorage.OpenLink(linkItem);
                if (linkFrom != null)
                {
                    var linkTo = new LinkURL(funcNewLocation.Invoke(linkFrom));

                    if (!linkFrom.Equals(linkTo))
                    {
                        var addedLink = linkStorage.OpenCreateLink(linkTo, out var created);

                        if (addedLink != null)
                        {
                            // Folder and tag IDs are read from the source and materialised with
                            // ToList before anything is written, so the lists stay intact when the
                            // source assignments are removed later.
                            var lstExistingFolders = folderLinkStorage.FetchFolderIDs(linkItem.PageID).ToList();
                            var lstExistingTags = tagLinkStorage.FetchTagIDs(linkItem.PageID).ToList();

                            //Take Offline details from current if they exist
                            LinkEditMapper.SyncOfflineInformation(addedLink, false);
                            // The target keeps the higher of the two ratings: 2 and 4 give 4, null
                            // and 3 give 3.
                            addedLink.Page.Rating = NullableMax(addedLink.Page.Rating, linkFrom.Page.Rating);
                            linkStorage.SaveLink(addedLink);
                            if (created)
                            {
                                // The log entry records whether the target was newly created or an
                                // existing link was updated.
                                linkStorage.AddLog(addedLink, LogType.Created, "Link created from " + linkFrom.URL);
                            }
                            else
                            {
                                linkStorage.AddLog(addedLink, LogType.Updated, "Link updated from " + linkFrom.URL);
                            }

                            // The source's folders and tags are applied to the target's page ID.
                            folderLinkStorage.UpdateFolders(addedLink.Page.ID, lstExistingFolders, false);
                            tagLinkStorage.UpdateTags(addedLink.Page.ID, lstExistingTags, false);

                            //Notes update
                            var fromNote = linkStorage.FetchNote(linkItem);
                            if (fromNote != null)
                            {
                                // The merged note is the target's note, a blank-line separator,
                                // then the source's note; for target "A" and source "B" it becomes
                                // "A", two line breaks, "B". An empty or missing target note gives
                                // just the source text with no separator.
                                sbNote.Length = 0;
                                var toNote = linkStorage.FetchNote(addedLink);
                                if (toNote != null)
                                {
                                    sbNote.Append(toNote.Note);
                                    if (sbNote.Length > 0)
                                    {
                                        sbNote.AppendLine();
                                        sbNote.AppendLine();
                                    }
                                }

                                sbNote.Append(fromNote.Note);
                                linkStorage.UpdateNote(addedLink, sbNote.ToString());
                            }

                            if (moveLinks)
                            {
                                // Removal of the source happens only after the target and its
                                // folders, tags and note have been saved.
                                linkStorage.DeleteLink(linkItem);
                                folderLinkStorage.RemoveFolders(linkItem.PageID);
                                tagLinkStorage.RemoveTags(linkItem.PageID);
                            }

                            // Only URLs of links actually written are yielded.
                            yield return linkTo;
                        }
                    }
                }
            }
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Null counts as absent: one null returns the other value, and two nulls return null.
        /// </summary>
        private static int? NullableMax(int? a, int? b)
        {
            if (a == null)
            {
                return b;
            }

            if (b == null)
            {
                return a;
            }

            return Math.Max(a.Value, b.Value);
        }

        #endregion //Support Methods
    }
}
