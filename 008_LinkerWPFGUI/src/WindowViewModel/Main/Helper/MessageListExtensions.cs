using Linker.WPFGUI.WindowViewModel.Main.Model;
using WelmeLio.Core.Collections;

namespace Linker.WPFGUI.WindowViewModel.Main.Helper
{
    /// <summary>
    /// Extensions to work with MessageLists
    /// </summary>
    public static class MessageListExtensions
    {
        /// <summary>
        /// Removes all old messages found in the specified sync list.
        /// </summary>
        /// <param name="trackerCollection">The message collection.</param>
        /// <param name="intOldAge">The maximum old age to consider for removing the message object (in inc milliseconds).</param>
        public static bool PurgeOldMessages(this SyncableIndexedNotify<MessageModel> trackerCollection, int intOldAge) {
            var changed = false;
            // The index advances only when no item was removed, so no element is skipped.
            for (var i = 0; i < trackerCollection.Count;) {
                if (trackerCollection[i].AgeMillSeconds > intOldAge) {
                    trackerCollection.RemoveAt(i);
                    changed = true;
                }
                else
                    i++;
            }
            // True if at least one message was removed, so callers update the view only on a
            // change.
            return changed;
        }
    }
}
