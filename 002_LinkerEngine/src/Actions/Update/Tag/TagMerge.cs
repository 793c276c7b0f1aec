/*
 * Merges several tags into the first one in the list. The first tag is renamed if a new name is
 * given. Each later tag has its pages moved onto the first tag and is then deleted. Modified dates
 * are updated for links of all the listed tags, and orphaned tags are cleaned up. With fewer than
 * two tags no merge happens, but the modified-date update and the orphan cleanup still run.
 * Everything happens inside storage opened from the exchange and a large link update scope.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Constant = Linker.Engine.Constant;

namespace Linker.Engine.Actions.Update.Tag
{
    class TagMergesParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        /// <summary>
        /// Ignored when null, empty or whitespace, in which case the kept tag keeps its name.
        /// </summary>
        public string NewName { get; set; }
        /// <summary>
        /// Order matters: index 0 is the tag that survives, and all others are folded into it.
        /// </summary>
        public List<Storage.Contract.Model.Tag> Tags { get; set; }
    }

    public class TagMergesResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        public Constant.DisplayElements Elements => Constant.DisplayElements.Tags | Constant.DisplayElements.LinkTags;
    }

    class TagMergeAction : IAsynAction<TagMergesParams, TagMergesResult>
    {
        #region IAsynAction<TagMergesParams, TagMergesResult> Members

        public void Initialise(Monitor<TagMergesParams, TagMergesResult> monitor)
        {
            monitor.SetMessageTemplate("Tags(s) Merge: <%Status%>");
        }

        public void Execute(Monitor<TagMergesParams, TagMergesResult> monitor)
        {
            // Stays null when fewer than two tags are given. The message then prints an empty
            // name, because tagNew?.Name yields null.
            Storage.Contract.Model.Tag tagNew = null;
            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {


                    // check to make sure we have at least 2 tags
                    if (monitor.Parameter.Tags.Count > 1)
                    {
                        // merge all the links into the new tag
                        tagNew = monitor.Parameter.Tags[0];
                        if (!string.IsNullOrWhiteSpace(monitor.Parameter.NewName))
                        {
                            // The in-memory tag is renamed before UpdateItem saves it.
                            tagNew.Name = monitor.Parameter.NewName;
                            storage.TagStorage.UpdateItem(tagNew);
                        }

                        // handle relationship updates
                        Storage.Contract.Model.Tag tagOld;
                        // Starts at 1 to skip the kept tag. With [A, B, C], the pages of B and
                        // then C move to A, and B and C are deleted.
                        for (int i = 1; i < monitor.Parameter.Tags.Count; i++)
                        {
                            tagOld = monitor.Parameter.Tags[i];
                            // Pages are moved before the old tag is deleted.
                            storage.LinkListTagStorage.MoveTagPages(tagOld.ID, tagNew.ID);
                            storage.TagStorage.DeleteItem(tagOld);
                        }
                    }

                    // update the modified date on all the links currently associated with the tags.
                    storage.LinkEditStorage.UpdateLinksModified(monitor.Parameter.Tags);

                    // Runs whether or not a merge took place.
                    storage.CleanOrphanedTags();


                    // The count includes the kept tag, so merging A, B and C reports "3 tags
                    // merged to 'A'".
                    monitor.Result = new TagMergesResult() { Message = string.Format("{0} tags merged to '{1}'", monitor.Parameter.Tags.Count, tagNew?.Name) };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
