/*
 * Handles a successful icon fetch. OnFetchInitialise creates an IconInfo from the fetch's URLs.
 * OnFetchComplete turns the buffered bytes into image data, sets the status, check date and load
 * time, and hands the record to the exchange update. Initialise must run before complete, because
 * completion dereferences the IconInfo that initialise creates.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using System;
using System.Drawing;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Result
{
    public class ResultIconDownload : ResultFetchBinaryBuffer
    {
        #region Fields

        /// <summary>
        /// Supplies the exchange update that receives the finished icon record.
        /// </summary>
        private readonly IconInfoParams _iconParams;
        private IconInfo _iconInfo;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initialises a new instance of the ResultIconDownload class
        /// </summary>
        /// <param name="resourceReader">The responsible resourceReader</param>
        /// <param name="iconParams">Parameters for the download </param>
        public ResultIconDownload(IResourceReader resourceReader, IconInfoParams iconParams) : base(resourceReader)
        {
            _iconParams = iconParams;
        }

        #endregion Constructor

        #region Overrides

        protected override void OnFetchInitialise()
        {
            // URL and ResponseURL come from the base fetch result, so the record is built here
            // rather than in the constructor.
            _iconInfo = new IconInfo(URL, ResponseURL);

            AppLog.Output.WriteInformation("Checking '" + _iconInfo.IconUrl + "'.", "Icon Update");

            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            // The buffer is detached from the base and disposed by the using block. A null buffer
            // leaves Image unset, which becomes ProcessFailed below.
            using (var memBuffer = DetatchBuffer())
            {
                if (memBuffer != null)
                {
                    _iconInfo.Image = AsyncExchangeRead.ProcessIcon(memBuffer, ContentType);
                }
            }

            // A null image, either from no data or from a failed conversion, is recorded as
            // ProcessFailed rather than left unchanged.
            if (_iconInfo.Image != null)
            {
                _iconInfo.IconStatus = Linker.Storage.Contract.Constant.IconOnlineState.OnlineSucceeded;

                AppLog.Output.WriteInformation("Downloaded icon '" + _iconInfo.IconUrl + "'.", "Icon Update");
            }
            else
            {
                _iconInfo.IconStatus = Linker.Storage.Contract.Constant.IconOnlineState.ProcessFailed;

                AppLog.Output.WriteInformation("Invalid icon '" + _iconInfo.IconUrl + "'.", "Icon Update");
            }
            _iconInfo.DateLastCheck = DateTime.Now;
            // Duration is the base result's measured fetch time.
            _iconInfo.IconLoadTime = Duration;

            // Update the Exchange the initial fetch is finished.
            _iconParams.ExchangeUpdate.StartUpdateIcon(_iconInfo, null);

            // Base completion runs only after the exchange has been given the record.
            base.OnFetchComplete();
        }

        #endregion Overrides
    }
}
