using WelmeLio.Core.Architecture.Threading;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface
{
    /// <summary>
    /// A queued fetch of one address
    /// </summary>
    public interface ISiteFetchTask : ITask
    {
        /// <summary>
        /// The address to fetch
        /// </summary>
        string TaskUrl { get; }

        /// <summary>
        /// The caller's parameter object, handed to the result factory
        /// </summary>
        object Params { get; }

        /// <summary>
        /// The result once the fetch is done
        /// </summary>
        object Result { get; }
    }
}
