// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// A data source of Outlook; its folders are the top folders of the mail stores.
    /// </summary>
    public interface NameSpace
    {
        /// <summary>
        /// Top folders, one for each store.
        /// </summary>
        Folders Folders { get; }

        /// <summary>
        /// Asks the user for a folder; null when none was chosen.
        /// </summary>
        MAPIFolder PickFolder();
    }
}
