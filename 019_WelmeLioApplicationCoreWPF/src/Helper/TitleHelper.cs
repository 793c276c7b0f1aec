namespace WelmeLio.ApplicationCore.WPF.Helper
{
  /// <summary>
  /// Builds window titles.
  /// </summary>
  public static class TitleHelper
  {
    #region Public Functions
    /// <summary>
    /// Title of an application window showing a document: "document - application", with a "*"
    /// after the document when it has changes.
    /// </summary>
    public static string MakeApplicationTitle(string strApplication, string strDocument, bool bModified)
    {
      return MakeTitle(strDocument, strApplication, bModified);
    }

    /// <summary>
    /// Title of a window editing an item of a source: "item - source", with a "*" after the item
    /// when it has changes.
    /// </summary>
    public static string MakeFileTitle(string strSource, string strItem, bool bModified)
    {
      return MakeTitle(strItem, strSource, bModified);
    }
    #endregion

    #region Private Functions
    private static string MakeTitle(string strFirst, string strSecond, bool bModified)
    {
      string strTitle = (strFirst ?? string.Empty) + (bModified ? "*" : string.Empty);

      if (string.IsNullOrEmpty(strFirst))
        return strSecond ?? string.Empty;
      if (string.IsNullOrEmpty(strSecond))
        return strTitle;

      return strTitle + " - " + strSecond;
    }
    #endregion
  }
}
