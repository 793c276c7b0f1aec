using System.IO;

namespace WelmeLio.Core.WPFGUI.Common
{
  /// <summary>
  /// A recently used file.
  /// </summary>
  public class MRUFile
  {
    #region Constructors
    public MRUFile(string strFilePath)
    {
      FilePath = strFilePath;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Full path of the file.
    /// </summary>
    public string FilePath { get; }

    /// <summary>
    /// Name of the file without its folder and extension.
    /// </summary>
    public string FileName => Path.GetFileNameWithoutExtension(FilePath);

    /// <summary>
    /// Folder of the file.
    /// </summary>
    public string FolderPath => Path.GetDirectoryName(FilePath);
    #endregion

    #region Overrides
    /// <summary>
    /// The full path.
    /// </summary>
    public override string ToString()
    {
      return FilePath;
    }
    #endregion
  }
}
