using OL = Microsoft.Office.Interop.Outlook;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    /// A mail message of Outlook.
    /// </summary>
    public class MailItem
    {
        #region Members

        private readonly OL.MailItem _olMailItem;

        #endregion

        #region Constructor

        internal MailItem(OL.MailItem olMailItem)
        {
            _olMailItem = olMailItem;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Subject line.
        /// </summary>
        public string Subject => _olMailItem.Subject;

        /// <summary>
        /// Plain-text body.
        /// </summary>
        public string Body => _olMailItem.Body;

        /// <summary>
        /// HTML body.
        /// </summary>
        public string HTMLBody => _olMailItem.HTMLBody;

        /// <summary>
        /// Format the body was written in.
        /// </summary>
        public OlBodyFormat BodyFormat => (OlBodyFormat)_olMailItem.BodyFormat;

        #endregion
    }
}
