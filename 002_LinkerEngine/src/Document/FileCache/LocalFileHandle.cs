/*
 * Manages a working copy of a document file inside a shared cache directory. Each copy is a
 * ".cached" file named after the original plus ten random characters. It is paired with a ".meta"
 * file of the same base name that holds the original path and stays locked while the handle is in
 * use. The create methods make the pair, CloseCachedCopy or RestoreCachedCopy write the copy back
 * and delete both files, and DeleteCachedCopy drops them without writing. The static scans find
 * leftover meta files, rebuild handles through FromMeta and skip any original the caller reports
 * as open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using WelmeLio.Core.IO;
using WelmeLio.Core.IO.Bulk;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.Text.Common;
using FileSystemExtentions=WelmeLio.Core.IO.Extentions.FileSystemExtentions;

namespace Linker.Engine.Document.FileCache
{
  public class LocalFileHandle
  {
    #region Members

    /// <summary>
    /// Shared by every handle. _MakeFileName uses it as stored, so it must be set through
    /// CacheDirectory before any copy is made.
    /// </summary>
    private static String _cacheDirectory = String.Empty;
    private readonly String _originalFileName;
    /// <summary>
    /// Obtained from CreateCopyFile when the copy is made. CloseCachedCopy writes the cache back
    /// through it and then closes it.
    /// </summary>
    private FileStream _fileStreamOriginal;
    private String _cacheFileName;
    /// <summary>
    /// Null until CacheFileGood first runs its check; after that the stored result is returned
    /// without checking again.
    /// </summary>
    private Boolean? _cacheFileGood;
    private String _metaFileName;
    // Held while the document is open, so another instance neither offers nor clears its copy.
    private FileStream _fileStreamMeta;

    public LocalFileHandle(String strFileName)
    {
      _originalFileName = strFileName;
    }

    #endregion


    #region Properties


    public static String CacheDirectory
    {
      get { return _cacheDirectory; }
      set
      {
        // Trailing separators are trimmed, because one is added again when names are
        // built.
        value = _CleanPath(value);
        // The check runs on the trimmed path, and on failure the previous directory is kept. A
        // null value throws from TrimEnd before this.
        if (!Directory.Exists(value))
          throw new DirectoryNotFoundException("Cache directory " + value + " does not exist");
        _cacheDirectory = value;
      }
    }


    public String OriginalFileName
    {
      get { return _originalFileName; }
    }

    public String OriginalName
    {
      get { return Path.GetFileName(_originalFileName); }
    }

    public String OriginalPath
    {
      get { return Path.GetDirectoryName(_originalFileName); }
    }


    public String CacheFileName
    {
      get { return _cacheFileName; }
    }


    #endregion


    /// <summary>
    /// The cache file is opened through DocumentMacros.CheckDocument only on the first read.
    /// </summary>
    public Boolean CacheFileGood
    {
      get
      {
        if (!_cacheFileGood.HasValue)
        {
          try
          {
            DocumentMacros.CheckDocument(_cacheFileName);
            _cacheFileGood = true;
          }
          catch (Exception)
          {
            _cacheFileGood = false;
          }
        }
        return _cacheFileGood.GetValueOrDefault(false);
      }
    }


    public Boolean OriginalFileExists
    {
      get { return File.Exists(_originalFileName); }
    }

    public Boolean CachedFileExists
    {
      get { return File.Exists(_cacheFileName); }
    }


    /// <summary>
    /// True only while both the original and the cache file are on disk.
    /// </summary>
    public Boolean CanRestore
    {
      get { return OriginalFileExists && CachedFileExists; }
    }


    #region Main Methods


    /// <summary>
    /// The original stream is taken before a name is chosen. No data is copied, because the new
    /// database is created in the cache file afterwards.
    /// </summary>
    public String CreateCachedNew()
    {
      _fileStreamOriginal = FileSystemExtentions.CreateCopyFile(_originalFileName);

      _cacheFileName = _MakeFileName();
      // A new random name is drawn until none exists on disk. For example, "Links.linker" gives
      // "<cache>/Links-XXXXXXXXXX.cached".
      while (File.Exists(_cacheFileName))
        _cacheFileName = _MakeFileName();

      // The meta name keeps the cache base name, so "Links-XXXXXXXXXX.cached" pairs with
      // "Links-XXXXXXXXXX.meta"; FromMeta reverses this with ".cached".
      _metaFileName = Path.ChangeExtension(_cacheFileName, ".meta");
      File.WriteAllText(_metaFileName, _originalFileName);
      // WriteAllText closes the file before it is reopened without sharing. While this handle
      // lives, FromMeta in any other reader fails to read the file and returns null.
      _fileStreamMeta = new FileStream(_metaFileName, FileMode.Open, FileAccess.Read, FileShare.None);

      return _cacheFileName;
    }


    /// <summary>
    /// Unlike CreateCachedNew, the name is chosen before the original is opened. The original's
    /// content is copied into the cache through the same stream that is kept for the write-back.
    /// </summary>
    public String CreateCachedCopy()
    {
      _cacheFileName = _MakeFileName();
      while (File.Exists(_cacheFileName))
        _cacheFileName = _MakeFileName();

      _metaFileName = Path.ChangeExtension(_cacheFileName, ".meta");

      _fileStreamOriginal = FileSystemExtentions.CreateCopyFile(_originalFileName);
      FileSystemExtentions.FastCopy(_fileStreamOriginal, _cacheFileName);

      File.WriteAllText(_metaFileName, _originalFileName);
      _fileStreamMeta = new FileStream(_metaFileName, FileMode.Open, FileAccess.Read, FileShare.None);

      return _cacheFileName;
    }


    /// <summary>
    /// Returns at once if there is no copy. Makes up to 25 attempts, 150 ms apart (about 3.75 s of
    /// sleeping at most), to write back when restoreOriginal is set and close the original stream.
    /// The cache and meta files are deleted only after a successful attempt; otherwise they stay
    /// for FetchExisting. The names are cleared in either case.
    /// </summary>
    public void CloseCachedCopy(Boolean restoreOriginal)
    {
      if (String.IsNullOrEmpty(_cacheFileName))
        return;

      if (File.Exists(_cacheFileName))
      {
        Boolean oFileComplete = false;
        Int32 iAttemptCounter = 0;
        while (!oFileComplete && iAttemptCounter < 25)
        {
          try
          {
            // A handle rebuilt by FromMeta has no original stream, so nothing is written and the
            // attempt counts as complete.
            if (_fileStreamOriginal != null)
            {
              if (restoreOriginal)
                FileSystemExtentions.FastCopy(_cacheFileName, _fileStreamOriginal);
              _fileStreamOriginal.Close();
              _fileStreamOriginal = null;
            }
            oFileComplete = true;
          }
          catch
          {
            oFileComplete = false;
            ++iAttemptCounter;
            Thread.Sleep(150);
          }
        }

        if (oFileComplete)
        {
          _RemoveFiles();
        }
      }
      _cacheFileName = null;
      _metaFileName = null;
    }


    /// <summary>
    /// Drops the copy without writing anything back to the original.
    /// </summary>
    public void DeleteCachedCopy()
    {
      _RemoveFiles();
      _cacheFileName = null;
      _metaFileName = null;
    }


    //Restores the original filename
    public void RestoreCachedCopy()
    {
      if (String.IsNullOrEmpty(_cacheFileName))
        return;

      if (File.Exists(_cacheFileName))
      {
        Boolean oFileComplete = false;
        Int32 iAttemptCounter = 0;
        while (!oFileComplete && iAttemptCounter < 25)
        {
          try
          {
            using (FileStream fileStreamOrig = WelmeLio.Core.IO.Extentions.FileSystemExtentions.CreateCopyFile(_originalFileName))
            {
              FileSystemExtentions.FastCopy(_cacheFileName, fileStreamOrig);
            }
            oFileComplete = true;
          }
          catch
          {
            oFileComplete = false;
            ++iAttemptCounter;
            Thread.Sleep(150);
          }
        }

        if (oFileComplete)
        {
          _RemoveFiles();
        }
      }
      _cacheFileName = null;
      _metaFileName = null;
    }

    #endregion


    #region Cache Management

    /// <summary>
    /// Returns leftover copies that have both their meta and cache files and whose original
    /// funcIsFileOpen reports as closed. If the cache directory is missing, the list is empty. No
    /// streams are opened on the returned handles.
    /// </summary>
    public static List<LocalFileHandle> FetchExisting(Func<String, Boolean> funcIsFileOpen)
    {
      List<LocalFileHandle> listFilesCached = new List<LocalFileHandle>();
      if (Directory.Exists(CacheDirectory))
      {
        DirectoryIterator it = new DirectoryIterator();
        foreach (var rEach in it.Execute(CacheDirectory, DirectoryIterator.FileType.Files, "*.meta", false))
        {
          LocalFileHandle fileHandle = FromMeta(rEach.Name);
          if (fileHandle != null && !funcIsFileOpen(fileHandle.OriginalFileName))
            listFilesCached.Add(fileHandle);
        }
      }
      return listFilesCached;
    }


    /// <summary>
    /// A failure on one handle is swallowed so the rest are still removed. Nothing happens if the
    /// cache directory is missing.
    /// </summary>
    public static void ClearHandles(List<LocalFileHandle> localFileHandles)
    {
      if (Directory.Exists(CacheDirectory))
      {
        foreach (LocalFileHandle lfhEach in localFileHandles)
        {
          try
          {
            lfhEach._RemoveFiles();
          }
          catch { }
        }
      }
    }


    /// <summary>
    /// Selects handles the same way as FetchExisting, but deletes their files at once instead of
    /// returning them.
    /// </summary>
    public static void ClearCache(Func<String, Boolean> funcIsFileOpen)
    {
      if (Directory.Exists(CacheDirectory))
      {
        DirectoryIterator it = new DirectoryIterator();
        foreach (DirectoryIterator.Iteration rEach in it.Execute(CacheDirectory, DirectoryIterator.FileType.Files, "*.meta", false))
        {
          LocalFileHandle fileHandle = FromMeta(rEach.Name);
          if (fileHandle != null && !funcIsFileOpen(fileHandle.OriginalFileName))
          {
            try
            {
              fileHandle._RemoveFiles();
            }
            catch { }
          }
        }
      }
    }

    #endregion


    #region Private Methods


    /// <summary>
    /// Returns null when either file is missing or the meta file cannot be read, for example while
    /// another handle holds it locked. The meta text becomes OriginalFileName.
    /// </summary>
    public static LocalFileHandle FromMeta(String metaFileName)
    {
      LocalFileHandle fileHandle = null;
      try
      {
        String cachedFileName = Path.ChangeExtension(metaFileName, ".cached");
        if (File.Exists(metaFileName) && File.Exists(cachedFileName))
        {
          fileHandle = new LocalFileHandle(File.ReadAllText(metaFileName));
          fileHandle._metaFileName = metaFileName;
          fileHandle._cacheFileName = cachedFileName;
        }
      }
      catch (Exception) { }

      return fileHandle;
    }


    /// <summary>
    /// The meta stream is closed first, because while it is open without sharing the meta file
    /// cannot be deleted. The two deletions fail independently and silently.
    /// </summary>
    private void _RemoveFiles()
    {
      _fileStreamMeta?.Close();
      _fileStreamMeta = null;

      try
      {
        if (!String.IsNullOrEmpty(_cacheFileName) && File.Exists(_cacheFileName))
          File.Delete(_cacheFileName);
      }
      catch { }

      try
      {
        if (!String.IsNullOrEmpty(_metaFileName) && File.Exists(_metaFileName))
          File.Delete(_metaFileName);
      }
      catch { }
    }


    /// <summary>
    /// Builds the directory, separator, original base name, a dash, ten random characters without
    /// punctuation, and ".cached".
    /// </summary>
    private String _MakeFileName()
    {
      StringBuilder sb = new StringBuilder();

      String strFileName = Path.GetFileNameWithoutExtension(_originalFileName);

      RandomTextGenerator rng = new RandomTextGenerator
      {
        MinLength = 10, MaxLength = 10, IncludePunctuation = false
      };
      sb.Append(_cacheDirectory);
      sb.Append(Path.DirectorySeparatorChar);
      sb.Append(strFileName);
      sb.Append("-");
      sb.Append(rng.CreateString());
      sb.Append(".cached");
      return sb.ToString();
    }


    private static String _CleanPath(String strSource)
    {
      return strSource.TrimEnd(LocalPath.DirSeps);
    }
    #endregion
  }
}
