/*
 * Finds tags that share a name and folds every duplicate into the first tag of its group. Storage
 * returns name groups. Within each group of more than one tag, every later tag has its pages
 * transferred to the first and is then deleted. The work runs inside storage opened from the
 * exchange and a large link update scope. The result reports how many duplicate tags were removed
 * in total.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using Constant = Linker.Engine.Constant;

namespace Linker.Engine.Actions.Update.Tag
{
    class TagRemoveDuplicateParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
    }

    public class TagRemoveDuplicateResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        public Constant.DisplayElements Elements => Constant.DisplayElements.Tags | Constant.DisplayElements.LinkTags;
    }

    class TagRemoveDuplicateAction : IAsynAction<TagRemoveDuplicateParams, TagRemoveDuplicateResult>
    {
        #region IAsynAction<TagRemoveDuplicateParams, TagRemoveDuplicateResult> Members

        public void Initialise(Monitor<TagRemoveDuplicateParams, TagRemoveDuplicateResult> monitor)
        {
            monitor.SetMessageTemplate("Tags(s) RemoveDuplicate: <%Status%>");
        }

        public void Execute(Monitor<TagRemoveDuplicateParams, TagRemoveDuplicateResult> monitor)
        {
            using (Storage.Contract.Interface.Storage.IWebLynxStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {


                    // Each key is a shared name, and its value lists the tags with that name.
                    IEnumerable<KeyValuePair<string, List<Storage.Contract.Model.Tag>>> duplicates = storage.TagStorage.FetchDuplicateName();

                    Storage.Contract.Model.Tag original, duplicate;

                    int iTotal = 0;
                    foreach (KeyValuePair<string, List<Storage.Contract.Model.Tag>> kvp in duplicates)
                    {
                        // A group with a single tag has nothing to merge and is skipped.
                        if (kvp.Value.Count > 1)
                        {
                            // The first tag in each group is kept. Which tag that is depends on
                            // the order storage returns.
                            original = kvp.Value[0];
                            for (int i = 1; i < kvp.Value.Count; i++)
                            {
                                duplicate = kvp.Value[i];

                                // Pages are transferred before the duplicate is deleted.
                                storage.LinkTagStorage.TransferPages(duplicate.ID, original.ID);

                                storage.TagStorage.DeleteItem(duplicate);

                                // Counts removed tags, not groups. A group of three adds 2, and
                                // two such groups give "4 duplicate tags removed".
                                iTotal++;
                            }
                        }
                    }

                    monitor.Result = new TagRemoveDuplicateResult() { Message = string.Format("{0} duplicate tags removed", iTotal) };
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
