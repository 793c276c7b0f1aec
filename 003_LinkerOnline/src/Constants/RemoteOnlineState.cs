/*
 * Lists the outcomes of checking a remote link; NotChecked is zero, so it is the default value of
 * any new field of this type.
 */
namespace Linker.Online.Constants
{
    public enum RemoteOnlineState
    {
        NotChecked = 0,
        Error,
        TimeOut,

        Missing,
        Valid,
        Online,
        Offline,
        Unknown,
        ClickError,
        ClientError,
        MultiRedirect,
        Ok,
        RedirectToMain,
    }
}
