using System.IO;
using System.Threading;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    /// <summary>
    /// A result that takes in the body of a successful response
    /// </summary>
    public abstract class ResultFetch : ResultBase
    {
        #region Constructors

        protected ResultFetch(IResourceReader resourceReader)
            : base(resourceReader)
        {
        }

        #endregion

        #region Body

        /// <summary>
        /// Reads the body; charset is the one the response named (null when none)
        /// </summary>
        internal abstract void ReadBody(Stream streamBody, string strCharset, CancellationToken token);

        #endregion
    }
}
