// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// The subfolders of a folder, or the top folders of a namespace.
    /// </summary>
    public interface Folders : IEnumerable
    {
        /// <summary>
        /// Number of folders.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Makes a new folder with the given name and returns it.
        /// </summary>
        MAPIFolder Add(string Name, object Type = null);
    }
}
