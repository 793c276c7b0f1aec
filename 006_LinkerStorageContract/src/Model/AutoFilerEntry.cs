/*
 * Describes one auto-filer for binding: a string ID (a file path or GUID text, depending on the
 * store) and a name that is cleaned and raises change notification. Equality and the hash code use
 * the ID only, so two entries with different names but the same ID are equal. A null or empty ID
 * marks an entry that is not yet stored. NameComparer orders AutoFilerRef items by name, ignoring
 * case, and then by ID.
 */
using System;
using System.Collections.Generic;
using Linker.Storage.Contract.Common;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace Linker.Storage.Contract.Model
{
   public class AutoFilerEntry : 
      NotificationObject, 
      IListItem<string>, 
      IIdenifiable<string>,
      INamedItem,
      ICloneable
   {
      #region Property definitions ...

      private string _strID;
      private string _strName;

      #endregion Property definitions ...

      #region Constructors ...

      public AutoFilerEntry()
      {
      }

      /// <summary>
      /// Copies the fields directly, so cloning neither re-cleans the name nor raises notification.
      /// </summary>
      private AutoFilerEntry(AutoFilerEntry autoFilerCopy)
      {
         _strID = autoFilerCopy._strID;
         _strName = autoFilerCopy._strName;
      }

      #endregion Constructors ...

      #region Property accessors ...

      public string ID
      {
         get
         {
            return _strID;
         }
         set
         {
            _strID = value;
         }
      }

      /// <summary>
      /// Every assignment is cleaned through AutoFileHelper.CleanAutoFilerName before it is
      /// compared and notified; ID changes raise no notification.
      /// </summary>
      public string Name
      {
         get
         {
            return _strName;
         }
         set
         {
            value = AutoFileHelper.CleanAutoFilerName(value);
            this.SetAndNotify(ref _strName, value);
         }
      }

      #endregion Property accessors ...

      #region Methods ...

      public bool IsNew()
      {
         return string.IsNullOrEmpty(_strID);
      }

      /// <summary>
      /// Only the name is taken; the ID stays as it was.
      /// </summary>
      public void UpdateFrom(AutoFilerRef autoFiler)
      {
         this.Name = autoFiler.Name;
      }

      public void UpdateFrom(AutoFilerEntry autoFiler)
      {
         this.Name = autoFiler.Name;
      }

      public object Clone()
      {
         return new AutoFilerEntry(this);
      }

      /// <summary>
      /// Ordinal comparison of IDs, under which two entries with null IDs are equal.
      /// </summary>
      protected bool Equals(AutoFilerEntry other)
      {
         return string.Equals(_strID, other._strID);
      }

      public override bool Equals(object obj)
      {
         if (obj == null)
         {
            return false;
         }
         if (ReferenceEquals(this, obj))
         {
            return true;
         }
         if (obj is AutoFilerEntry == false)
         {
            return false;
         }
         return this.Equals((AutoFilerEntry)obj);
      }

      /// <summary>
      /// Uses the ID alone, matching Equals; this requires a non-null ID.
      /// </summary>
      public override int GetHashCode()
      {
         return _strID.GetHashCode();
      }

      /// <summary>
      /// Sets the fields directly with an empty ID, so IsNew is true and no notification is raised.
      /// </summary>
      public static AutoFilerEntry Create(string strName)
      {
         return new AutoFilerEntry()
         {
            _strID = string.Empty,
            _strName = AutoFileHelper.CleanAutoFilerName(strName)
         };
      }

      #endregion Methods ...

      #region Comparers ...

      public class NameComparer : 
         IComparer<AutoFilerRef>
      {
         /// <summary>
         /// The ID breaks ties, so two distinct references with the same name never compare as
         /// equal.
         /// </summary>
         public int Compare(AutoFilerRef x, AutoFilerRef y)
         {
            int intDifference = string.Compare(x.Name,
               y.Name, StringComparison.OrdinalIgnoreCase);
            if (intDifference == 0)
            {
               intDifference = x.ID.CompareTo(y.ID);
            }
            return intDifference;
         }
      }

      #endregion Comparers ...
   }
}
