/*
 * Holds the folder and tag assignments of one edited link, keyed by the link's page ID. The two ID
 * sets are loaded from the ContextLocation's link storages only when LinkFolders or LinkTags is
 * read, or they are replaced wholesale from names by SetFolderPaths and SetTagNames. A set stays
 * null until one of these happens. UpdateLocations writes back only the sets that are no longer
 * null, and the counts and HasChanges treat a null set as empty.
 */
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Linker.Engine.Navigation
{
   public class ContextLink
   {
      #region Property declarations ...

      private readonly ContextLocation _contextLocation;
      private readonly LinkEdit _linkEdit;

      /// <summary>
      /// Null means "not loaded or set"; the counts and UpdateLocations depend on this null state
      /// to skip untouched sets.
      /// </summary>
      private HashSet<Guid> _hsFolders;
      private HashSet<Guid> _hsTags;

      #endregion Property declarations ...

      #region Constructors ...

      public ContextLink(ContextLocation contextLocation, LinkEdit linkEdit)
      {
         _contextLocation = contextLocation;
         _linkEdit = linkEdit;
      }

      #endregion Constructors ...

      #region Property definitions ...

      public LinkEdit Link
      {
         get
         {
            return _linkEdit;
         }
      }

      public HashSet<Guid> LinkFolders
      {
         get
         {
            if (_hsFolders == null)
            {
               _hsFolders = new HashSet<Guid>(_contextLocation.FolderLinkStorage.FetchFolderIDs(_linkEdit.Page.ID));
            }
            return _hsFolders;
         }
      }

      /// <summary>
      /// Does not trigger a load: for a page with 3 folders this reads 0 until LinkFolders has been
      /// read, then 3.
      /// </summary>
      public int LinkFolderCount
      {
         get
         {
            if (_hsFolders == null)
            {
               return 0;
            }
            return _hsFolders.Count;
         }
      }

      public HashSet<Guid> LinkTags
      {
         get
         {
            if (_hsTags == null)
            {
               _hsTags = new HashSet<Guid>(_contextLocation.TagLinkStorage.FetchTagIDs(_linkEdit.Page.ID));
            }
            return _hsTags;
         }
      }

      public int LinkTagCount
      {
         get
         {
            if (_hsTags == null)
            {
               return 0;
            }
            return _hsTags.Count;
         }
      }

      #endregion Property definitions ...

      #region Methods ...

      /// <summary>
      /// True only when a set is non-null and non-empty. Reading LinkFolders on a link that has
      /// folders already makes this true, and replacing both sets with empty ones makes it false.
      /// </summary>
      public bool HasChanges()     
      {
         return (LinkFolderCount > 0) || (LinkTagCount > 0);
      }

      public List<OnlineMeta> GetMeta()
      {
         return _contextLocation.LinkStorage.FetchMeta(_linkEdit);
      }

      /// <summary>
      /// The iterator is deferred, so the folder set is loaded at the first enumeration, not at the
      /// call.
      /// </summary>
      public IEnumerable<string> GetFolderPaths()
      {
         foreach (Guid guidFolder in this.LinkFolders)
         {
            yield return _contextLocation.GetFolderPath(guidFolder);
         }
      }

      /// <summary>
      /// Replaces the set rather than merging into it. Each name is resolved through GetFolder,
      /// names that resolve to null are dropped (for example unknown names when bCreate is false),
      /// and duplicates collapse. The HashSet constructor consumes the query at once, so any folder
      /// creation happens during this call.
      /// </summary>
      public void SetFolderPaths(IEnumerable<string> enumNames, bool bCreate)
      {
         _hsFolders = new HashSet<Guid>(enumNames
            .Select((string p) => { return _contextLocation.GetFolder(p, bCreate); })
            .Where((Folder f) => { return f != null; })
            .Select((Folder f) => { return f.ID; }));
      }

      /// <summary>
      /// Deferred like GetFolderPaths; each tag ID is resolved to its Name one at a time as the
      /// caller enumerates.
      /// </summary>
      public IEnumerable<string> GetTagNames()
      {
         foreach (Guid guidTag in this.LinkTags)
         {
            yield return _contextLocation.GetTag(guidTag).Name;            
         }
      }

      /// <summary>
      /// Same resolution rules as SetFolderPaths, applied to tags through GetTag.
      /// </summary>
      public void SetTagNames(IEnumerable<string> enumNames, bool bCreate)
      {
         _hsTags = new HashSet<Guid>(enumNames
            .Select((string p) => { return _contextLocation.GetTag(p, bCreate); })
            .Where((Tag t) => { return t != null; })
            .Select((Tag t) => { return t.ID; }));
      }

      /// <summary>
      /// Returns the sum of the counts reported by the two storages. For example, if only
      /// SetTagNames was called, only UpdateTags runs and its result is returned.
      /// </summary>
      public int UpdateLocations()
      {
         int intChanged = 0;
         if (_hsFolders != null)
         {
            intChanged += _contextLocation.FolderLinkStorage.UpdateFolders(_linkEdit.Page.ID, _hsFolders, true);
         }
         if (_hsTags != null)
         {
            intChanged += _contextLocation.TagLinkStorage.UpdateTags(_linkEdit.Page.ID, _hsTags, true);
         }
         return intChanged;
      }

      #endregion Methods...
   }
}
