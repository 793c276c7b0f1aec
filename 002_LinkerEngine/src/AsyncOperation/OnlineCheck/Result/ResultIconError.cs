/*
 * Handles a failed icon fetch by building an IconInfo for the requested and response URLs. It
 * classifies the status, stamps the check time and hands the record to the exchange update.
 * Cancellations and Ok are not logged. Client-type failures also mark the icon as Broken.
 */
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Result
{
    public class ResultIconError : ResultError
    {
        readonly IconInfoParams _iconParams;
        IconInfo _iconInfo;

        internal ResultIconError(
            IResourceReader resourceReader,
            System.Exception  expError,
            ResponseStatus    responseStatus,
            IconInfoParams    iconParams)
            : base(resourceReader, expError, responseStatus)
        {
            _iconParams = iconParams;
        }

        /// <summary>
        /// _iconInfo only lives for this call. ProcessError reads it, and it is released after
        /// being passed on with a null second argument.
        /// </summary>
        protected override void OnFetchComplete()
        {
            _iconInfo = new IconInfo(base.URL, base.ResponseURL);

            ProcessError(Status);

            _iconInfo.DateLastCheck = System.DateTime.Now;

            _iconParams.ExchangeUpdate.StartUpdateIcon(_iconInfo, null);
            _iconInfo = null;
        }

        void ProcessError(ResponseStatus responseStatus)
        {
            var bOnlineError = false;
            var bLogError = true;

            // Ok and the two cancellation states skip logging. BadRequest, NotFound, Forbidden and
            // NotSupported log and mark the icon Broken. Any other status is logged but leaves
            // IconStatus as constructed.
            switch (responseStatus)
            {
                case ResponseStatus.Ok:
                    bLogError = false;
                    break;
                case ResponseStatus.BadRequest:
                case ResponseStatus.NotFound:
                case ResponseStatus.Forbidden:
                case ResponseStatus.NotSupported:
                    bOnlineError = true;
                    break;
                case ResponseStatus.Cancelled:
                case ResponseStatus.Cancelling:
                    bLogError = false;
                    break;
            }

            if (bLogError)
            {
                AppLog.Output.WriteError("Error downloading '" + _iconInfo.IconUrl + "' icon '.", "Icon Update", Error);
            }

            if (bOnlineError)
                _iconInfo.IconStatus = IconOnlineState.Broken;
        }
    }
}
