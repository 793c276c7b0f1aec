/*
 * Icon cache states for a LinkView. UpdateCacheStatus sets Check or NotAvailable, and
 * ShouldTryFetchIcon refuses NotAvailable and DownloadPending.
 */
namespace Linker.Storage.Contract.Constant
{
    public enum IconCacheState
    {
        Unknown,
        Check,
        Loading,
        DownloadPending,
        Available,
        NotAvailable,
        InCache,
        CacheMiss,
        IconDataReady,
        IconCreateSuccess,
        IconCreateFailed,
        FetchFailed,
        InvalidLink
    }
}
