using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace WelmeLio.Core.WPFGUI.Common
{
  /// <summary>
  /// Recently used files, the latest first.
  /// </summary>
  public class MRUFileCollection : ObservableCollection<MRUFile>
  {
    #region Constants
    /// <summary>
    /// Number of files kept when none is given.
    /// </summary>
    public const int DEFAULT_MAX_ENTRIES = 10;
    #endregion

    #region Constructors
    public MRUFileCollection(int intMaxEntries = DEFAULT_MAX_ENTRIES)
    {
      MaxEntries = Math.Max(1, intMaxEntries);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Number of files kept.
    /// </summary>
    public int MaxEntries { get; }
    #endregion

    #region Public Functions
    /// <summary>
    /// Puts the file first (once; paths compared without case), dropping the oldest beyond
    /// MaxEntries.
    /// </summary>
    public void AddEntry(string strFilePath)
    {
      if (string.IsNullOrEmpty(strFilePath))
        return;

      MRUFile fileOld = this.FirstOrDefault(file => string.Equals(file.FilePath, strFilePath, StringComparison.OrdinalIgnoreCase));
      if (fileOld != null)
        Remove(fileOld);

      Insert(0, new MRUFile(strFilePath));
      while (Count > MaxEntries)
        RemoveAt(Count - 1);
    }

    /// <summary>
    /// Removes the files that no longer exist.
    /// </summary>
    public void Clean()
    {
      foreach (MRUFile file in this.Where(file => !File.Exists(file.FilePath)).ToList())
        Remove(file);
    }
    #endregion
  }
}
