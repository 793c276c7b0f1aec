/*
 * Deletes a list of tags. Each tag is removed through TagStorage. Next, the modified date is
 * updated on links tied to those tags. Last, orphaned tags are cleaned up. All of this runs inside
 * storage opened from the exchange and a large link update scope, in that order. The result asks
 * for the tag list, link list and link tags to refresh, and reports how many tags were passed in.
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
    class TagDeleteParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// The full list is used both for deleting and for the later modified-date update.
        /// </summary>
        public List<Storage.Contract.Model.Tag> Tags { get; set; }
    }

    public class TagDeleteResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        /// <summary>
        /// Three display areas change: the tag list, the link list (whose modified dates were
        /// updated) and the tags shown on links.
        /// </summary>
        public Constant.DisplayElements Elements => Constant.DisplayElements.Tags | Constant.DisplayElements.LinkList | Constant.DisplayElements.LinkTags;
    }

    class TagDeleteAction : IAsynAction<TagDeleteParams, TagDeleteResult>
    {
        #region IAsynAction<TagDeleteParams, TagDeleteResult> Members

        public void Initialise(Monitor<TagDeleteParams, TagDeleteResult> monitor)
        {
            monitor.SetMessageTemplate("Tags(s) Delete: <%Status%>");
        }

        public void Execute(Monitor<TagDeleteParams, TagDeleteResult> monitor)
        {

            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {


                    // Must do a delete to remove link to tag
                    foreach (Storage.Contract.Model.Tag tag in monitor.Parameter.Tags)
                    {
                        // One storage delete per tag. A duplicate entry in the list is passed to
                        // DeleteItem again.
                        storage.TagStorage.DeleteItem(tag);
                    }

                    // update the modified date on all the links currently associated with the tags.
                    storage.LinkEditStorage.UpdateLinksModified(monitor.Parameter.Tags);

                    // Until lost items are investigated as to why multiple imports create lost items
                    storage.CleanOrphanedTags();

                    // Reports the input count, not a count confirmed by storage.
                    monitor.Result = new TagDeleteResult() { Message = string.Format("{0} tags deleted", monitor.Parameter.Tags.Count) };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
