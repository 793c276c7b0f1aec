// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// A mail message.
    /// </summary>
    public interface MailItem
    {
        /// <summary>
        /// Subject line.
        /// </summary>
        string Subject { get; set; }

        /// <summary>
        /// Plain-text body.
        /// </summary>
        string Body { get; set; }

        /// <summary>
        /// HTML body.
        /// </summary>
        string HTMLBody { get; set; }

        /// <summary>
        /// Format the body was written in.
        /// </summary>
        OlBodyFormat BodyFormat { get; set; }
    }
}
