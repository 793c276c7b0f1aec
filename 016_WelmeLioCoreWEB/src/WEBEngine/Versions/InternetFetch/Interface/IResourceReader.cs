using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface
{
    /// <summary>
    /// What is known of a response while its result is chosen and filled
    /// </summary>
    public interface IResourceReader
    {
        /// <summary>
        /// The address asked for
        /// </summary>
        string URL { get; }

        /// <summary>
        /// The address that answered, after redirects (the asked address when nothing answered)
        /// </summary>
        string ResponseURL { get; }

        /// <summary>
        /// The content type the server gave (empty when none)
        /// </summary>
        MIMEType ContentType { get; }

        /// <summary>
        /// Milliseconds from the request to the end of the body; null until the body is read
        /// </summary>
        int? Duration { get; }
    }
}
