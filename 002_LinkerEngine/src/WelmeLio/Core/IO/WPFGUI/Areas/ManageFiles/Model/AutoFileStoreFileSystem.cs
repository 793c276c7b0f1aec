/*
 * Stores auto-filer rules as files in one root directory. Each filer is a file named from its
 * cleaned name plus the "autofile" extension, its full path serves as the ID, and its name is the
 * file name without extension. Entries are listed by iterating files that match the extension. The
 * rules are read and written as the file's whole text through AutoFiler.FromString and ToString.
 * Paths for new or renamed entries always come from MakeFullFilePath.
 */
using Linker.Engine.AutoFile;
using Linker.Engine.AutoFilerStore.Interface;
using Linker.Storage.Contract.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.IO.Bulk;
using WelmeLio.Core.IO.Extentions;

namespace WelmeLio.Core.IO.WPFGUI.Areas.ManageFiles.Model
{
   public class AutoFileStoreFileSystem : 
      IAutoFileStore
   {
      #region Property declarations...

      private string _strRootDirectory;

      private string _strExtensionFilter = "autofile";

      #endregion Property declarations...

      #region Constructors...

      public AutoFileStoreFileSystem(string strRootDirectory)
      {
         _strRootDirectory = strRootDirectory;
      }

      #endregion Constructors...

      #region Property definitions ...

      public string RootDirectory
      {
         get
         {
            return _strRootDirectory;
         }
      }

      #endregion Property definitions ...

      #region Methods definitions ...

      /// <summary>
      /// Yields nothing when no root is set; otherwise it lazily yields one entry per matching
      /// file, using the iteration's Name as the ID.
      /// </summary>
      public IEnumerable<AutoFilerEntry> FetchAutoFilerEntrys()
      {
         if (string.IsNullOrEmpty(_strRootDirectory) == false)
         {
            DirectoryIterator iterationDirectory = new DirectoryIterator();
            foreach (DirectoryIterator.Iteration iteration in
               iterationDirectory.Execute(_strRootDirectory, DirectoryIterator.FileType.FileOnly,
               "*." + _strExtensionFilter, false))
            {
               yield return new AutoFilerEntry()
               {
                  ID = iteration.Name,
                  Name = Path.GetFileNameWithoutExtension(iteration.Name)
               };
            }
         }
      }

      /// <summary>
      /// The ID is a file path; this returns null when that file does not exist.
      /// </summary>
      public AutoFilerEntry FetchAutoFilerEntry(string filerID)
      {
         if (File.Exists(filerID))
         {
            return new AutoFilerEntry()
            {
               ID = filerID,
               Name = Path.GetFileNameWithoutExtension(filerID)
            };
         }
         return null;
      }

      /// <summary>
      /// An existing file is left untouched, so adding a name that is already present reuses its
      /// file. Only the ID is updated on the entry.
      /// </summary>
      public void AddAutoFilerEntry(AutoFilerEntry autoFilerEntry)
      {
         string strFilePath = this.MakeFullFilePath(autoFilerEntry.Name);
         if (File.Exists(strFilePath) == false)
         {
            File.WriteAllText(strFilePath, string.Empty);
         }
         autoFilerEntry.ID = strFilePath;
      }

      /// <summary>
      /// Like AddAutoFilerEntry, but returns a new entry whose Name is derived from the final path,
      /// so it reflects the cleaned file name.
      /// </summary>
      public AutoFilerEntry AddAutoFilerName(string name)
      {
         string strFilePath = this.MakeFullFilePath(name);
         if (File.Exists(strFilePath) == false)
         {
            File.WriteAllText(strFilePath, string.Empty);
         }
         return new AutoFilerEntry()
         {
            ID = strFilePath,
            Name = Path.GetFileNameWithoutExtension(strFilePath)
         };
      }

      /// <summary>
      /// Renames by moving the file to the path built from the new Name, then copies the new path
      /// and name back; nothing happens if the current file is missing.
      /// </summary>
      public void UpdateAutoFilerEntry(AutoFilerEntry autoFilerEntry)
      {
         if (File.Exists(autoFilerEntry.ID) == true)
         {
            string strFilePathUpdated = this.MakeFullFilePath(autoFilerEntry.Name);
            File.Move(autoFilerEntry.ID, strFilePathUpdated);
            autoFilerEntry.ID = strFilePathUpdated;
            autoFilerEntry.Name = Path.GetFileNameWithoutExtension(strFilePathUpdated);
         }
      }

      /// <summary>
      /// Returns true only when a file existed and was deleted.
      /// </summary>
      public bool RemoveAutoFilerEntry(string filerID)
      {
         if (File.Exists(filerID) == true)
         {
            File.Delete(filerID);
            return true;
         }
         return false;
      }

      /// <summary>
      /// Returns null only for a missing file. An empty file, or a read or parse error (which is
      /// logged), yields a new AutoFiler, so callers can tell a missing file from an unreadable
      /// one.
      /// </summary>
      public AutoFiler LoadAutoFiler(string filerID)
      {
         if (File.Exists(filerID))
         {
            string strContents;
            AutoFiler autoFiler = null;
            try
            {
               strContents = File.ReadAllText(filerID);
               if (string.IsNullOrEmpty(strContents) == false)
               {
                  autoFiler = AutoFiler.FromString(strContents);
               }
            }
            catch (Exception exp)
            {
               AppLog.Output.WriteError("Error opening filer rules.", "WebLynx Document", exp);
            }
            if (autoFiler == null)
            {
               autoFiler = new AutoFiler();
            }
            return autoFiler;
         }
         return null;
      }

      /// <summary>
      /// Overwrites the file at filerID with the serialized rules, or creates it if it does not
      /// exist.
      /// </summary>
      public void SaveAutoFiler(string filerID, AutoFiler autoFiler)
      {
         string strContents = AutoFiler.ToString(autoFiler, true);
         File.WriteAllText(filerID, strContents);
      }

      /// <summary>
      /// Joins the root, a separator, the cleaned name and ".autofile". For example, root C:\Filers
      /// and the name News (if cleaning leaves it unchanged) give C:\Filers\News.autofile.
      /// </summary>
      private string MakeFullFilePath(string strFileName)
      {
         StringBuilder builder = new StringBuilder(_strRootDirectory);
         builder.Append(Path.DirectorySeparatorChar);
         builder.Append(strFileName.CleanFileName(string.Empty));
         if ((string.IsNullOrEmpty(_strExtensionFilter) == false))
         {
            builder.Append(".");
            builder.Append(_strExtensionFilter);
         }
         return builder.ToString();
      }

      #endregion Methods definitions ...
   }
}
