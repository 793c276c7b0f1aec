/*
 * Implements the same filer-store contract over the WebLynx storage's AutoFilerStorage. IDs are
 * GUIDs carried as strings, each reference holds a name, and the rule text is kept separately
 * through FetchData and UpdateData. Every method that takes an ID parses it with ParseID and reads
 * .Value, so an ID that is not a GUID makes that read throw InvalidOperationException. Only
 * FetchAutoFilerEntrys checks for a null storage.
 */
using Linker.Engine.AutoFile;
using Linker.Engine.AutoFilerStore.Interface;
using Linker.Storage.Contract.Model;
using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using Linker.Storage.Contract.Interface.Storage;

namespace WelmeLio.Core.IO.WPFGUI.Areas.ManageFiles.Model
{
   public class AutoFileStoreStorage :
      IAutoFileStore
   {
      #region Property declarations ...

      private IWebLynxStorage _webLynxStorage;

      #endregion Property declarations ...

      #region Constructors ...

      public AutoFileStoreStorage(IWebLynxStorage webLynxStorage)
      {
         _webLynxStorage = webLynxStorage;
      }

      #endregion Constructors ...

      #region Property definitions ...

      public IWebLynxStorage Storage { get { return _webLynxStorage; } }

      #endregion Property definitions ...

      #region Method definitions ...

      /// <summary>
      /// Yields nothing when no storage was supplied; otherwise it maps each stored reference to an
      /// entry with the GUID as text.
      /// </summary>
      public IEnumerable<AutoFilerEntry> FetchAutoFilerEntrys()
      {
         if (_webLynxStorage != null)
         {
            foreach (AutoFilerRef autoFilerRef in _webLynxStorage.AutoFilerStorage.FetchAll())
            {
               yield return new AutoFilerEntry()
               {
                  ID = autoFilerRef.ID.ToString(),
                  Name = autoFilerRef.Name
               };
            }
         }
      }

      /// <summary>
      /// Returns null when the storage has no item with this GUID.
      /// </summary>
      public AutoFilerEntry FetchAutoFilerEntry(string filerID)
      {
         Guid? guidID = this.ParseID(filerID);
         AutoFilerRef autoFilerRef = _webLynxStorage.AutoFilerStorage.GetItem(guidID.Value);
         if (autoFilerRef != null)
         {
            return new AutoFilerEntry()
            {
               ID = autoFilerRef.ID.ToString(),
               Name = autoFilerRef.Name
            };
         }
         return null;
      }

      /// <summary>
      /// Copies back the ID and name of the reference the storage returns; if AddItem returns null,
      /// the entry is left unchanged.
      /// </summary>
      public void AddAutoFilerEntry(AutoFilerEntry autoFilerEntry)
      {
         AutoFilerRef autoFiler = _webLynxStorage.AutoFilerStorage.AddItem(
            new AutoFilerRef() { Name = autoFilerEntry.Name });
         if (autoFiler != null)
         {
            autoFilerEntry.ID = autoFiler.ID.ToString();
            autoFilerEntry.Name = autoFiler.Name;
         }
      }

      /// <summary>
      /// Looks the name up before adding, so repeated calls with the same name return the same ID.
      /// Returns null only if both the lookup and the add yield nothing.
      /// </summary>
      public AutoFilerEntry AddAutoFilerName(string name)
      {
         AutoFilerRef autoFiler = _webLynxStorage.AutoFilerStorage.FindItem(name);
         if (autoFiler == null)
         {
            autoFiler = _webLynxStorage.AutoFilerStorage.AddItem(
               new AutoFilerRef() { Name = name });
         }
         if (autoFiler != null)
         {
            return new AutoFilerEntry()
            {
               ID = autoFiler.ID.ToString(),
               Name = autoFiler.Name
            };
         }
         return null;
      }

      /// <summary>
      /// Builds a reference from the entry's ID and name, passes it to UpdateItem, then copies back
      /// whatever that object holds afterwards.
      /// </summary>
      public void UpdateAutoFilerEntry(AutoFilerEntry autoFilerEntry)
      {
         Guid? guidID = this.ParseID(autoFilerEntry.ID);
         AutoFilerRef autoFiler = new AutoFilerRef()
         {
            ID = guidID.Value,
            Name = autoFilerEntry.Name
         };
         _webLynxStorage.AutoFilerStorage.UpdateItem(autoFiler);
         if (autoFiler != null)
         {
            autoFilerEntry.ID = autoFiler.ID.ToString();
            autoFilerEntry.Name = autoFiler.Name;
         }
      }

      /// <summary>
      /// Returns false, and deletes nothing, when the GUID is not stored.
      /// </summary>
      public bool RemoveAutoFilerEntry(string filerID)
      {
         Guid? guidID = this.ParseID(filerID);
         AutoFilerRef autoFiler = _webLynxStorage.AutoFilerStorage.GetItem(guidID.Value);
         if (autoFiler != null)
         {
            _webLynxStorage.AutoFilerStorage.DeleteItem(autoFiler);
            return true;
         }
         return false;
      }

      /// <summary>
      /// Returns null when the reference is missing. Empty data, or a parse error (which is
      /// logged), yields a new AutoFiler.
      /// </summary>
      public AutoFiler LoadAutoFiler(string filerID)
      {
         Guid? guidID = this.ParseID(filerID);
         AutoFilerRef autoFilerRef = _webLynxStorage.AutoFilerStorage.GetItem(guidID.Value);
         if (autoFilerRef != null)
         {
            AutoFiler autoFiler = null;
            string strData = _webLynxStorage.AutoFilerStorage.FetchData(guidID.Value);
            if (string.IsNullOrEmpty(strData) == false)
            {
               try
               {
                  autoFiler = AutoFiler.FromString(strData);
               }
               catch (Exception exp)
               {
                  AppLog.Output.WriteError("Error opening filer rules.", "WebLynx Document", exp);
               }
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
      /// Serializes the rules and stores them as the data for the parsed GUID.
      /// </summary>
      public void SaveAutoFiler(string filerID, AutoFiler autoFiler)
      {
         Guid? guidID = this.ParseID(filerID);
         string strData = AutoFiler.ToString(autoFiler, true);
         _webLynxStorage.AutoFilerStorage.UpdateData(guidID.Value, strData);
      }

      /// <summary>
      /// Returns null for any string that Guid.TryParse rejects, including null.
      /// </summary>
      private Guid? ParseID(string filerID)
      {
         if (Guid.TryParse(filerID, out Guid guidID))
         {
            return guidID;
         }
         return null;
      }

      #endregion Method definitions ...
   }
}
