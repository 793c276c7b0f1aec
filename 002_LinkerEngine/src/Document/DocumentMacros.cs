/*
 * Opens, creates, checks and copies SQLite-backed link documents, and moves link-check settings
 * between an application Setting tree and a document. OpenDocument and CreateDocument never work
 * on the named file directly; LocalFileHandle first makes a working copy in the cache directory,
 * and the returned LinkerDocument owns both that handle and the storage built on it. Opening
 * checks integrity and creates any missing tables before wrapping the database. If that fails, it
 * disposes what it built, deletes the cache files and rethrows. InitialiseDefaultSettings writes
 * values into the document and reloads them, while ApplySettings only changes the live
 * LinkCheckManager.
 */
using System;
using System.IO;
using Linker.Engine.AsyncOperation.OnlineCheck.Constant;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using Linker.Engine.Document.FileCache;
using Linker.Engine.Helper;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Storage;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.FactorySQLite;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.IO.Bulk;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.Settings;
using WelmeLio.Core.Text.Common;
using FileSystemExtentions=WelmeLio.Core.IO.Extentions.FileSystemExtentions;

namespace Linker.Engine.Document
{
  public static class DocumentMacros
  {
    #region Open and Create the LinkerDocument

    /// <summary>
    /// The connection is disposed even when the integrity check throws;
    /// LocalFileHandle.CacheFileGood counts any exception from here as a bad file.
    /// </summary>
    public static void CheckDocument(String strFileName)
    {
      using (IScopeConnection db = SQLiteScopeConnection.OpenDataBase(strFileName))
        db.CheckIntegrity();
    }


    /// <summary>
    /// Returns null, rather than throwing, when no file exists at the name. The cache name is built
    /// from LocalFileHandle.CacheDirectory, so that directory must be set first.
    /// </summary>
    public static LinkerDocument OpenDocument(String strFileName)
    {
      LinkerDocument linkerDocument = null;
      LocalFileHandle localFileHandle = new LocalFileHandle(strFileName);
      if (localFileHandle.OriginalFileExists)
      {
        IScopeConnection db = null;
        WebLynxStorage linkerStorage = null;
        try
        {
          // The copy also keeps a stream on the original, which CloseCachedCopy later writes the
          // cache back through.
          localFileHandle.CreateCachedCopy();
          db = SQLiteScopeConnection.OpenDataBase(localFileHandle.CacheFileName);
          //This will upgrade the database, but will throw if the database file is corrupt
          db.CheckIntegrity();
          DatabaseOperations.CheckCreateTables(db);

          linkerStorage = new WebLynxStorage(db);
          linkerDocument = new LinkerDocument(localFileHandle, linkerStorage);
        }
        catch (Exception)
        {
          // Storage is released before its connection. The cache and meta files are then deleted,
          // so a failed open leaves no copy for FetchExisting to offer later.
          if (linkerStorage != null) { linkerStorage.Dispose(); linkerStorage = null; }
          if (db != null) { db.Dispose(); db = null; }
          localFileHandle.DeleteCachedCopy();
          throw;
        }
      }
      return linkerDocument;
    }


    /// <summary>
    /// Returns null if a file already exists at the name, so an existing document is never
    /// overwritten. The new database lives only in the cache until the document is disposed and
    /// DocumentCapabilities.CanSave lets CloseCachedCopy copy it back.
    /// </summary>
    public static LinkerDocument CreateDocument(String strFileName)
    {
      LinkerDocument linkerDocument = null;
      LocalFileHandle localFileHandle = new LocalFileHandle(strFileName);
      if (!localFileHandle.OriginalFileExists)
      {
        // Only the meta file is written here; the cache database itself is created by
        // CreateDataBase on the next line.
        localFileHandle.CreateCachedNew();
        SQLiteScopeConnection db = SQLiteScopeConnection.CreateDataBase(localFileHandle.CacheFileName);
        DatabaseOperations.CheckCreateTables(db);

        WebLynxStorage linkerStorage = new WebLynxStorage(db);
        linkerDocument = new LinkerDocument(localFileHandle, linkerStorage);
      }

      return linkerDocument;
    }


    /// <summary>
    /// The copy goes to strFileName plus "-recover.linker", so "a.linker" gives
    /// "a.linker-recover.linker"; the source file is left where it is. Nothing happens if the
    /// source does not exist.
    /// </summary>
    public static void CompactRecoverDocument(String strFileName)
    {
      String strRecoverName = strFileName + "-recover.linker";
      //We cannot compact the file without an absolute copy of the contents
      //...but we do want to obtain a compacted not-in-place copy
      if (File.Exists(strFileName))
      {
        using (IScopeConnection db0 = SQLiteScopeConnection.OpenDataBase(strFileName))
        {
          // The source also gets any missing tables before the copy.
          DatabaseOperations.CheckCreateTables(db0);
          using (IScopeConnection db1 = SQLiteScopeConnection.OpenDataBase(strRecoverName))
          {
            //We need to prepare the destination file, otherwise the Backup code will fail with an IO error
            //which is rather unexpected, so create it here with a CheckCreateTables
            DatabaseOperations.CheckCreateTables(db1);
            //This will transparently copy the catalog, too
            DatabaseOperations.CopyTables(db0, db1);
          }
        }
      }
    }

    #endregion

    #region Initialising LinkerDocument


    /// <summary>
    /// Each key takes its value from the Setting tree, or the fallback shown, and is stored in the
    /// document. "Sync/Enabled" is always set to true and is not read from the tree. The parameter
    /// named linkerStorage is the LinkerDocument itself.
    /// </summary>
    public static void InitialiseDefaultSettings(
      this LinkerDocument linkerStorage, Setting settingRoot)
    {
      linkerStorage.UpdateSetting("LinkCheck/NewEnabled",
        settingRoot.GetValue("LinkCheck/NewEnabled", true));

      linkerStorage.UpdateSetting("LinkCheck/NewPeriod",
        settingRoot.GetValue("LinkCheck/NewPeriod", CheckPeriod.Always));
      linkerStorage.UpdateSetting("LinkCheck/NewStart",
        settingRoot.GetValue("LinkCheck/NewStart", TimeSpan.Zero));
      linkerStorage.UpdateSetting("LinkCheck/NewEnd",
        settingRoot.GetValue("LinkCheck/NewEnd", TimeSpan.Zero));

      linkerStorage.UpdateSetting("LinkCheck/BackgroundEnabled",
        settingRoot.GetValue("LinkCheck/BackgroundEnabled", true));

      //We store the lapse as integer days, as IO supports TimeSpans but CRM does not
      linkerStorage.UpdateSetting("LinkCheck/BackgroundLapse",
        settingRoot.GetValue("LinkCheck/BackgroundLapse", 15));

      linkerStorage.UpdateSetting("LinkCheck/BackgroundPeriod",
        settingRoot.GetValue("LinkCheck/BackgroundPeriod", CheckPeriod.Always));
      linkerStorage.UpdateSetting("LinkCheck/BackgroundStart",
        settingRoot.GetValue("LinkCheck/BackgroundStart", TimeSpan.Zero));
      linkerStorage.UpdateSetting("LinkCheck/BackgroundEnd",
        settingRoot.GetValue("LinkCheck/BackgroundEnd", TimeSpan.Zero));

      linkerStorage.UpdateSetting("LinkCheck/IconDownload",
        settingRoot.GetValue("LinkCheck/IconDownload", true));

      linkerStorage.UpdateSetting("Sync/Enabled", true);
      // The managers took their settings when the document opened; they take the written ones.
      linkerStorage.LoadSettings();
    }


    /// <summary>
    /// Only the live LinkCheckManager changes and nothing is written to the document. The values
    /// reach the document file only when _SaveSettings runs on dispose, which does not happen for a
    /// landing zone. Nothing happens without a manager, and sync settings are left untouched.
    /// </summary>
    public static void ApplySettings(this LinkerDocument linkerDocument, Setting settingRoot)
    {
      if (linkerDocument.LinkCheckManager != null)
      {
        linkerDocument.LinkCheckManager.LinkCheckNewEnabled = settingRoot.GetValue("LinkCheck/NewEnabled", true);
        linkerDocument.LinkCheckManager.CheckWindowNew = new CheckWindow(
          settingRoot.GetValue("LinkCheck/NewPeriod", CheckPeriod.Always),
          settingRoot.GetValue("LinkCheck/NewStart", TimeSpan.Zero),
          settingRoot.GetValue("LinkCheck/NewEnd", TimeSpan.Zero));

        // The fallback here is false, while InitialiseDefaultSettings and _LoadSettings fall back
        // to true; a tree without this key turns background checking off here.
        linkerDocument.LinkCheckManager.LinkCheckBackgroundEnabled = settingRoot.GetValue("LinkCheck/BackgroundEnabled", false);
        // The tree holds whole days, so 15 becomes a 15-day TimeSpan.
        linkerDocument.LinkCheckManager.LinkCheckBackgroundLapse = TimeSpan.FromDays(settingRoot.GetValue(
          "LinkCheck/BackgroundLapse", 15));
        linkerDocument.LinkCheckManager.CheckWindowBackground = new CheckWindow(
          settingRoot.GetValue("LinkCheck/BackgroundPeriod", CheckPeriod.Always),
          settingRoot.GetValue("LinkCheck/BackgroundStart", TimeSpan.Zero),
          settingRoot.GetValue("LinkCheck/BackgroundEnd", TimeSpan.Zero));

        linkerDocument.LinkCheckManager.IconDownloadEnabled = settingRoot.GetValue("LinkCheck/IconDownload", true);
      }
    }


    #endregion
  }
}
