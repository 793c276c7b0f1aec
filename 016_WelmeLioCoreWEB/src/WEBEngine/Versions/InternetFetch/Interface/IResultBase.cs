namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface
{
    /// <summary>
    /// The outcome of fetching one address
    /// </summary>
    public interface IResultBase
    {
        /// <summary>
        /// The address asked for
        /// </summary>
        string URL { get; }

        /// <summary>
        /// The address that answered, after redirects
        /// </summary>
        string ResponseURL { get; }
    }
}
