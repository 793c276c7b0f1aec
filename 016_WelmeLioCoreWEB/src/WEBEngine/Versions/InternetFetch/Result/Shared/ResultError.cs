using System;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared
{
    /// <summary>
    /// The result of a request that failed or was answered without success
    /// </summary>
    public class ResultError : ResultBase
    {
        #region Constructors

        public ResultError(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus)
            : base(resourceReader)
        {
            Error = expError;
            Status = responseStatus;
        }

        #endregion

        #region Properties

        public ResponseStatus Status { get; }

        /// <summary>
        /// The failure; for an HTTP answer an exception carrying its status code
        /// </summary>
        public Exception Error { get; }

        #endregion
    }
}
