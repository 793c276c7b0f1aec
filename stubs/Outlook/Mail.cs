// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// A mail message held in memory.
    /// </summary>
    internal class Mail : MailItem
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public string HTMLBody { get; set; }

        public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatPlain;
    }
}
