using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect
{
    /// <summary>
    /// The result of a response the caller made no result of its own for: the body is kept so the
    /// caller can look at what came back
    /// </summary>
    public class ResultDetect : ResultFetchBinaryBuffer
    {
        #region Constructors

        public ResultDetect(IResourceReader resourceReader)
            : base(resourceReader)
        {
        }

        #endregion
    }
}
