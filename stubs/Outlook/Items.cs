// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// The items of a folder: mail and other kinds.
    /// </summary>
    public interface Items : IEnumerable
    {
        /// <summary>
        /// Number of items.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Makes a new item of the given kind (an OlItemType) in the folder and returns it.
        /// </summary>
        object Add(object Type);
    }
}
