using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Extensions;
using Linker.Engine.Exchange.Export.Target;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Parameter;

namespace Linker.Engine.Exchange.Export.Source
{
  /// <summary>
  /// Exports one or more folders, with their subfolders by default; Guid.Empty stands for the home
  /// folder.
  /// </summary>
  public class InternalSourceFolder : InternalSource
  {
    #region private fields ...

    private readonly HashSet<Guid> _folderIDs;
    /// <summary>
    /// Records folders already written, so a folder reached both as a given root and as a child of
    /// another given root is written once.
    /// </summary>
    private readonly HashSet<Guid> _foldersComplete = new HashSet<Guid>();

    private bool _bRecurse = true;

    #endregion

    // ------------------------------------------------
    public InternalSourceFolder(IWebLynxStorage docCurrent, 
                                Folder          folder)
         : base(docCurrent)
    {
      _folderIDs = new HashSet<Guid> {folder.ID};
    }

    // ------------------------------------------------
    public InternalSourceFolder(IWebLynxStorage          docCurrent, 
                                IEnumerable<Folder> folders)
         : base(docCurrent)
    {
      // The HashSet drops duplicate folder IDs, so a folder passed twice is exported once.
      _folderIDs = new HashSet<Guid>(folders.Select(folder => folder.ID));
    }

    // ------------------------------------------------
    public bool Recurse
    {
      get { return _bRecurse;  }
      set { _bRecurse = value; }
    }

    // ------------------------------------------------
    public override void Export(IMonitor monitor, InternalTarget[] aExternalTargets)
    {
      try
      {
        // reset recursive list
        _foldersComplete.Clear();

        // Start export
        aExternalTargets.ForEach(t => t.OnStartExport());

        // Go through all of the folders that we have been given
        foreach (var folderID in _folderIDs)
        {
          // Export the folder
          _ExportFolder(monitor, aExternalTargets, folderID);
        }
      }
      finally
      {
        // Finished export
        aExternalTargets.ForEach(t => t.OnFinishedExport());
      }
    }

    // ------------------------------------------------
    public override void DeleteSource()
    {
      foreach (var folderID in _folderIDs)
      {
        // A folder that no longer exists is skipped instead of failing the delete.
        var folder = LinkerStorage.FolderStorage.GetItem(folderID);

        if (folder != null)
        {
          LinkerStorage.FolderStorage.DeleteItem(folder);
          LinkerStorage.LinkEditStorage.UpdateLinksModified(new[] { folder });
          LinkerStorage.CleanOrphanedFolders();
        }
      }
    }

    // ------------------------------------------------
    private void _ExportFolder(IMonitor monitor, InternalTarget[] aExternalTargets, Guid folderID)
    {
      // Skip folders that were already exported
      if (_foldersComplete.Contains(folderID) == true)
      {
        return;
      }

      // Determine the folder we need to export
      var folderExport = folderID == Guid.Empty 
                       ? Folder.CreateHome()
                       : LinkerStorage.FolderStorage.GetItem(folderID);

      if (folderExport != null)
      {
        // Enter the folder
        aExternalTargets.ForEach(t => t.OnEnterFolder(folderExport));

        // Get the list of links for the folder
        int count = 0;

        foreach (var linkURL in LinkerStorage.CreateLinkViewFetchFolder(folderExport, null).FetchAllURLs())
        {
          // Ensure that we are still required to run
          if (monitor.Running == false)
          {
            // Break rather than return, so the code below still calls OnExitFolder and the nested
            // folder elements stay balanced.
            break;
          }

          // Open the link
          var linkRecord = EditLinkStorage.OpenLink(linkURL);

          // Now pass it to all of the targets
          aExternalTargets.ForEach(t => t.OnExportLink(linkRecord));

          // Increment count
          count++;
        }

        // Add to complete
        _foldersComplete.Add(folderExport.ID);

        //
        // do we wish to recurse the export
        //
        if (_bRecurse == true)
        {
          // Now recurse all of the folders for another pass
          count = 0;

          // Children are fetched with the original folderID, which for the home folder is
          // Guid.Empty.
          foreach (var folder in LinkerStorage.FolderStorage.FetchChildren(folderID))
          {
            // Ensure that we are still required to run
            if (monitor.Running == false)
            {
              break;
            }

            _ExportFolder(monitor, aExternalTargets, folder.ID);
            count++;
          }
        }

        // Exit the folder
        aExternalTargets.ForEach(t => t.OnExitFolder(folderExport));
      }
    }
  }
}
