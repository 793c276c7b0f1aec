namespace WelmeLio.ApplicationCore.WPF.Licensing
{
  /// <summary>
  /// The licences installed for the application. The licence subsystem holds no licence: no key
  /// is made or read, so the list is empty and every check answers unlicensed.
  /// </summary>
  public class AppLicenseList
  {
    #region Properties
    /// <summary>
    /// Number of installed licences (none).
    /// </summary>
    public int Count => 0;
    #endregion

    #region Public Functions
    /// <summary>
    /// True when a licence of the full product is installed; never, as none is held.
    /// </summary>
    public bool HaveFullLicenses()
    {
      return Count > 0;
    }
    #endregion
  }
}
