// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// The Outlook application.
    /// </summary>
    public interface Application
    {
        /// <summary>
        /// The namespace of a data source; Outlook knows only "MAPI".
        /// </summary>
        NameSpace GetNamespace(string Type);

        /// <summary>
        /// The MAPI namespace of the running Outlook.
        /// </summary>
        NameSpace Session { get; }
    }
}
