/*
 * Handles a failed page fetch. On completion it builds a PageInfo, maps the response status to
 * separate site and page online states, stamps the check time, and passes the record to the
 * exchange update with the caller's Overwrite flag. Unlike the analysis result, it sets no
 * content, content type or load time. The exception is logged but not stored.
 */
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using System;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Result
{
    /// <summary>
    /// Records the online state of a page whose fetch failed and passes it on to the exchange
    /// </summary>
    public class ResultPageError : ResultError
    {
        #region Fields

        /// <summary>
        /// Supplies the exchange update and the Overwrite flag.
        /// </summary>
        private readonly PageInfoParams _pageParams;
        /// <summary>
        /// Exists only inside OnFetchComplete, which creates it and clears it after the exchange
        /// call, so ProcessError works only while that method runs.
        /// </summary>
        private PageInfo _pageInfo;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Being internal, it is created only from inside this assembly, such as by the result
        /// factory.
        /// </summary>
        internal ResultPageError(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, PageInfoParams pageParams)
            : base(resourceReader, expError, responseStatus)
        {
            _pageParams = pageParams;
        }

        #endregion Constructor

        #region Overrides

        protected override void OnFetchComplete()
        {
            _pageInfo = new PageInfo(URL, ResponseURL);

            // Status is the base result's response status; ProcessError fills SiteStatus and
            // PageStatus from it.
            ProcessError(Status);

            _pageInfo.DateLastCheck = DateTime.Now;

            // Update the Exchange the initial fetch is finished.
            _pageParams.ExchangeUpdate.StartUpdateLink(_pageInfo, _pageParams.Overwrite, null);

            // Cleared so this result holds no reference to the record after handing it off.
            _pageInfo = null;
        }

        #endregion Overrides

        #region Utility Methods

        /// <summary>
        /// Sets the site and page state for the given ResponseStatus
        /// </summary>
        /// <param name="responseStatus">The given ResponseStatus</param>
        private void ProcessError(ResponseStatus responseStatus)
        {
            // Site and page are judged separately: a server that answered but refused the page is
            // Online with the page Offline or Error, while connection and name failures mark both
            // Offline.
            switch (responseStatus)
            {
                // RemoveUnsupported
                case ResponseStatus.RemoveUnsupported:
                    // This status and the next two leave both site and page Online, which is the
                    // same state a successful analysis reports.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    break;

                // MessageLengthLimitExceeded
                case ResponseStatus.MessageLengthLimitExceeded:
                    // Treated like RemoveUnsupported: both Online.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    break;

                // KeepAliveFailure
                case ResponseStatus.KeepAliveFailure:
                    // Treated like RemoveUnsupported: both Online.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    break;

                // ProtocolError, and the HTTP answers the engine names
                case ResponseStatus.ProtocolError:
                // All five mean the server answered, so only the page goes Offline. For example,
                // NotFound gives site Online and page Offline.
                case ResponseStatus.BadRequest:
                case ResponseStatus.NotFound:
                case ResponseStatus.Forbidden:
                case ResponseStatus.NotSupported:
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Offline;
                    break;

                // ConnectionClosed
                case ResponseStatus.ConnectionClosed:
                    // A closed connection counts as no contact with the server, so both are
                    // Offline.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Offline;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Offline;
                    break;

                // NotSuccess
                case ResponseStatus.NotSuccess:
                    // Same outcome as the protocol errors: site Online, page Offline.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Offline;
                    break;

                // TrustFailure
                case ResponseStatus.TrustFailure:
                    // The server was reached but trust failed, so the page is Error rather than
                    // Offline, as with SecureChannelFailure.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Error;
                    break;

                // TimedOut
                case ResponseStatus.TimedOut:
                    // A timeout gets its own TimeOut state for both site and page, separate from
                    // Offline.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.TimeOut;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.TimeOut;
                    break;

                // NameResolutionFailure
                // UnknownOrUnnamedHost
                case ResponseStatus.NameOrAddressFailure:
                    // An unresolved name or address means no server was found, so both are
                    // Offline.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Offline;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Offline;
                    break;

                // SecureChannelFailure
                case ResponseStatus.SecureChannelFailure:
                    // Same outcome as TrustFailure: site Online, page Error.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Error;
                    break;

                // Unknown
                case ResponseStatus.Unknown:
                    // Unknown marks both as Error rather than Offline, since no specific failure was
                    // identified.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Error;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Error;
                    break;

                // NoResponse
                case ResponseStatus.NoResponse:
                    // No response at all marks both Offline.
                    _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Offline;
                    _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Offline;
                    break;
            }

            // A status with no case leaves both states at their enum default values. Logging
            // depends only on whether the base holds an exception, whatever the status.
            if (Error != null)
            {
                // This log line is the only place the exception message goes; PageInfo has no
                // field for it.
                WelmeLio.Core.Architecture.Logging.AppLog.Output.WriteError("Error '" + _pageInfo.PageUrl + "' - " + Error.Message, "Page Update");
            }
        }

        #endregion Utility Methods
    }
}
