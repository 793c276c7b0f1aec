/*
 * Lists the states a remote site icon check can report, from Unknown through UpdatedError.
 */
namespace Linker.Online.Constants
{
    public enum RemoteIconOnlineState
    {
        Unknown,
        Missing,
        Invalid,
        Available,
        Offline,
        Online,
        Warning,
        Broken,
        NotSupported,
        Ok,
        UpdatedError,
    }
}
