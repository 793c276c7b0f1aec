using OL = Microsoft.Office.Interop.Outlook;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    /// Entry to the Outlook host program.
    /// </summary>
    public static class Instance
    {
        /// <summary>
        /// Connects to Outlook (starting it when it is not running); dispose the result to let go
        /// of it again.
        /// </summary>
        public static Application Create()
        {
            return new Application(new OL.ApplicationClass());
        }
    }
}
