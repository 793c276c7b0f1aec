/*
 * Online status values for a link icon. LinkView maps Unknown and Available to a cache check and
 * Invalid and Missing to NotAvailable. It leaves the cache state unchanged for the rest.
 */
namespace Linker.Storage.Contract.Constant
{
    public enum IconOnlineState
    {
        Unknown,
        Missing,
        Invalid,
        Available,
        Unchecked,
        NotUpdated,
        ProcessFailed,
        NoLongerExists,
        AccessFailure,
        InternetFailure,
        NotAttempted,
        OnlineSucceeded,
        Offline,
        Online,
        Warning,
        Broken,
        NotSupported,
        Ok,
        UpdatedError,
        None
    }
}
