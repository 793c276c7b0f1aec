using System;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Error
{
    /// <summary>
    /// A fetch that failed, carrying its error result
    /// </summary>
    public class InternetFetchException : Exception
    {
        #region Constructors

        public InternetFetchException(ResultError resultError)
            : base(resultError?.Error?.Message, resultError?.Error)
        {
            Result = resultError;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The error result of the fetch, with its response status
        /// </summary>
        public ResultError Result { get; }

        #endregion
    }
}
