namespace WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages
{
  /// <summary>
  /// Asks for the licence check.
  /// </summary>
  public class MsgShowCheckLicense
  {
    public MsgShowCheckLicense(bool bUserRequested)
    {
      UserRequested = bUserRequested;
    }

    /// <summary>
    /// Whether the user asked for the check (the result is then always shown).
    /// </summary>
    public bool UserRequested { get; }
  }
}
