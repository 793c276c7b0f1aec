// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Outlook runs once per user, so every instance made here reaches the same session and folders.
    /// </summary>
    public class ApplicationClass : Application
    {
        private static readonly NameSpace _nameSpaceMAPI = new NameSpaceMAPI();

        /// <summary>
        /// The folder the folder picker answers with (set by a caller; null for a cancelled pick).
        /// </summary>
        public static MAPIFolder PickedFolder { get; set; }

        /// <summary>
        /// The namespace of a data source; Outlook knows only "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string Type)
        {
            if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Unknown namespace type: " + Type, nameof(Type));
            return _nameSpaceMAPI;
        }

        /// <summary>
        /// The MAPI namespace of the running Outlook.
        /// </summary>
        public NameSpace Session => _nameSpaceMAPI;
    }
}
