using System;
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

        /// <summary>
        /// True when Outlook can be reached: connecting to it and opening its MAPI namespace works.
        /// </summary>
        public static bool IsAvailable()
        {
            try
            {
                using (Application application = Create())
                {
                    return application.GetNamespace("MAPI") != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
