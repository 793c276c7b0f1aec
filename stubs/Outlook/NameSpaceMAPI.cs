// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// The MAPI namespace held in memory.
    /// </summary>
    internal class NameSpaceMAPI : NameSpace
    {
        /// <summary>
        /// Top folders, one for each store.
        /// </summary>
        public Folders Folders { get; } = new FolderList("\\");

        /// <summary>
        /// The stand-in shows no window: it answers with ApplicationClass.PickedFolder.
        /// </summary>
        public MAPIFolder PickFolder()
        {
            return ApplicationClass.PickedFolder;
        }
    }
}
