using System;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface
{
    /// <summary>
    /// Chooses the result object that takes in a response
    /// </summary>
    public interface IResultFactory
    {
        /// <summary>
        /// The result for a successful response; null when the caller wants none for it, then the
        /// detect result takes the response
        /// </summary>
        ResultFetch CreateFetchResult(IResourceReader resourceReader, object objParam);

        /// <summary>
        /// The result for a response no fetch result was made for
        /// </summary>
        ResultDetect CreateDetectResult(IResourceReader resourceReader, object objParam);

        /// <summary>
        /// The result for a failed request or an HTTP answer that is no success
        /// </summary>
        ResultError CreateErrorResult(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, object objParam);
    }
}
