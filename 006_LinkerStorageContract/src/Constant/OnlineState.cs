namespace Linker.Storage.Contract.Constant
{
    /// <summary>
    /// NotChecked is value 0, so a new or default state reads as not checked. Reordering members
    /// renumbers Error through Valid (1 to 4).
    /// </summary>
    public enum OnlineState
    {
        /// <summary>
        /// Nothing certain is known about the web site
        /// </summary>
        NotChecked,
        /// <summary>
        /// Error
        /// </summary>
        Error,
        /// <summary>
        /// Took too long to retrieve
        /// </summary>
        TimeOut,
        /// <summary>
        /// Web page was not found
        /// </summary>
        Missing,
        /// <summary>
        /// Web page is found and is ready to be viewed
        /// </summary>
        Valid,
        Unchecked,
        ResolveSiteFirst,
        Online,
        Offline,
        Unknown,
        ClickError,
        ClientError,
        MultiRedirect,
        Ok,
        RedirectToMain,
        Warning
    }
}
