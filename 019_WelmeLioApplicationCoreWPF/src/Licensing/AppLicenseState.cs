using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.WPF.Licensing
{
  /// <summary>
  /// The licence state the view models read. No licence is held, so the application runs in the
  /// restricted (free) edition, which is neither Professional nor Standard.
  /// </summary>
  public class AppLicenseState
  {
    #region Data Members
    private readonly AppLicenseList _lstLicenses = new AppLicenseList();
    #endregion

    #region Properties
    /// <summary>
    /// The edition the licences grant: restricted, as none is held.
    /// </summary>
    public ApplicationMode ApplicationMode => ApplicationMode.Restricted;

    /// <summary>
    /// The installed licences.
    /// </summary>
    public AppLicenseList Licenses => _lstLicenses;

    /// <summary>
    /// Key of the primary licence, or null when there is none (always).
    /// </summary>
    public string PrimaryLicense => null;
    #endregion

    #region Public Functions
    /// <summary>
    /// The product link for a link code, which only the primary licence can give; null, as there
    /// is no licence.
    /// </summary>
    public string TranslateLinkCode(string strLinkCode)
    {
      return PrimaryLicense;
    }
    #endregion
  }
}
