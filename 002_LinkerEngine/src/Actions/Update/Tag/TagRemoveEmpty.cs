/*
 * Deletes tags that have no links and then cleans up orphaned tags. Both run inside storage opened
 * from the exchange and a large link update scope. Only the number returned by RemoveEmptyTags
 * appears in the message.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using Constant = Linker.Engine.Constant;

namespace Linker.Engine.Actions.Update.Tag
{
    class TagRemoveEmptyParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
    }

    public class TagRemoveEmptyResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        /// <summary>
        /// Both the tag list and the tags shown on links are refreshed.
        /// </summary>
        public Constant.DisplayElements Elements => Constant.DisplayElements.Tags | Constant.DisplayElements.LinkTags;
    }

    class TagRemoveEmptyAction : IAsynAction<TagRemoveEmptyParams, TagRemoveEmptyResult>
    {
        #region IAsynAction<TagRemoveEmptyParams, TagRemoveEmptyResult> Members

        public void Initialise(Monitor<TagRemoveEmptyParams, TagRemoveEmptyResult> monitor)
        {
            monitor.SetMessageTemplate("Tags(s) RemoveEmpty: <%Status%>");
        }

        public void Execute(Monitor<TagRemoveEmptyParams, TagRemoveEmptyResult> monitor)
        {

            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {


                    // Keeps the count that RemoveEmptyTags returns. Anything removed by
                    // CleanOrphanedTags afterwards is not added to it.
                    int iRemoveEmpty = storage.RemoveEmptyTags();

                    // Until lost items are investigated as to why multiple imports create lost items
                    storage.CleanOrphanedTags();

                    // For example, seven empty tags give "7 empty tags removed".
                    monitor.Result = new TagRemoveEmptyResult() { Message = string.Format("{0} empty tags removed", iRemoveEmpty) };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
