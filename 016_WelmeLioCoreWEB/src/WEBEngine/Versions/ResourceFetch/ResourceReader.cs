/*
 * Holds what the fetch manager learnt of one response: the requested URL, the URL after redirects,
 * the content type, and the duration.
 */
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch
{
    /// <summary>
    /// What the fetch manager learnt of one response
    /// </summary>
    internal class ResourceReader : IResourceReader
    {
        internal ResourceReader(string strURL, string strResponseURL, MIMEType contentType)
        {
            URL = strURL;
            ResponseURL = strResponseURL;
            ContentType = contentType;
        }

        public string URL { get; }

        public string ResponseURL { get; }

        public MIMEType ContentType { get; }

        /// <summary>
        /// This stays null until the manager records the elapsed milliseconds of the fetch.
        /// </summary>
        public int? Duration { get; set; }
    }
}
