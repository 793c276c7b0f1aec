using System.Linq;
using WelmeLio.Core.WPFGUI.Common;

namespace WelmeLio.Core.WPFGUI.SettingsSpecialised
{
  /// <summary>
  /// Keeps general GUI lists in the setting tree.
  /// </summary>
  public static class General
  {
    #region Constants
    private const string COUNT = "Count";
    private const string FILE = "File";
    #endregion

    #region Public Functions
    /// <summary>
    /// Fills the recent files from the branch strName of the settings (the latest first).
    /// </summary>
    public static void MRUFileListRead(global::WelmeLio.Core.Settings.Setting settings, string strName, MRUFileCollection mruFiles)
    {
      mruFiles.Clear();

      int intCount = settings.GetValue<int>(strName + "/" + COUNT, 0);
      // Added oldest first, so the latest ends first.
      for (int intIndex = intCount - 1; intIndex >= 0; intIndex--)
        mruFiles.AddEntry(settings.GetValue<string>(strName + "/" + FILE + intIndex, null));
    }

    /// <summary>
    /// Writes the recent files to the branch strName of the settings.
    /// </summary>
    public static void MRUFileListWrite(global::WelmeLio.Core.Settings.Setting settings, string strName, MRUFileCollection mruFiles)
    {
      string[] astrFiles = mruFiles.Select(file => file.FilePath).ToArray();

      settings.SetValue<int>(strName + "/" + COUNT, astrFiles.Length);
      for (int intIndex = 0; intIndex < astrFiles.Length; intIndex++)
        settings.SetValue<string>(strName + "/" + FILE + intIndex, astrFiles[intIndex]);
    }
    #endregion
  }
}
