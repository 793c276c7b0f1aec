namespace WelmeLio.ApplicationCore.Boot.Messages
{
    /// <summary>
    /// Sent in a zone when the licences held changed, so views read the licence state again
    /// </summary>
    public class MsgLicenseChanged
    {
    }
}
