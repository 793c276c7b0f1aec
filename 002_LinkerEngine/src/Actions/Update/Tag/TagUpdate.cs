/*
 * Saves one tag's current state through TagStorage.UpdateItem, inside storage opened from the
 * exchange and a large link update scope, and then reports success.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using Constant = Linker.Engine.Constant;

namespace Linker.Engine.Actions.Update.Tag
{
    class TagUpdateParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// The tag object is saved as given, so its changed fields must be set before the action
        /// runs.
        /// </summary>
        public Storage.Contract.Model.Tag Tag { get; set; }
    }

    public class TagUpdateResult : IRefreshResult
    {
        /// <summary>
        /// Set only after UpdateItem returns. An exception leaves Result unset.
        /// </summary>
        public bool Updated { get; set; }

        /// <summary>
        /// The tag list, link list and link tags are all refreshed, since a tag change shows in
        /// each of them.
        /// </summary>
        public Constant.DisplayElements Elements => Constant.DisplayElements.Tags | Constant.DisplayElements.LinkList | Constant.DisplayElements.LinkTags;
    }

    class TagUpdateAction : IAsynAction<TagUpdateParams, TagUpdateResult>
    {
        #region IAsynAction<TagUpdateParams, TagUpdateResult> Members

        public void Initialise(Monitor<TagUpdateParams, TagUpdateResult> monitor)
        {
            monitor.SetMessageTemplate("Tag Update: <%Status%>");
        }

        public void Execute(Monitor<TagUpdateParams, TagUpdateResult> monitor)
        {
            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {
                    storage.TagStorage.UpdateItem(monitor.Parameter.Tag);
                    monitor.Result = new TagUpdateResult() { Updated = true };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
