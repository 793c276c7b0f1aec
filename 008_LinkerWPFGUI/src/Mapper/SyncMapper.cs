using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.Constant;

namespace Linker.WPFGUI.Mapper {
  public static class SyncMapper {
    public static DisplayElements ToDisplayElements(this SyncEntity syncEntity) {
      // Links always redraw, even for NoSync, so the result is never empty.
      DisplayElements elements = DisplayElements.Links;

      if (syncEntity.HasFlag(SyncEntity.SelectedLink)) {
        // A changed selection refreshes the details pane and the selected tab as well as
        // sub-folders.
        elements |= DisplayElements.Details | DisplayElements.SubFolders | DisplayElements.SelectedTab;
      }

      if (syncEntity.HasFlag(SyncEntity.Tag)) {
        elements |= DisplayElements.SubFolders | DisplayElements.SelectedTab;
      }

      if (syncEntity.HasFlag(SyncEntity.Link)) {
        elements |= DisplayElements.Links | DisplayElements.SubFolders;
      }

      if (syncEntity.HasFlag(SyncEntity.Folder)) {
        elements |= DisplayElements.SubFolders;
      }

      // Search touches the most areas: search text, status bar and the sources list as well.
      if (syncEntity.HasFlag(SyncEntity.Search)) {
        elements |= DisplayElements.SubFolders | DisplayElements.SearchText | DisplayElements.SelectedTab |
                    DisplayElements.StatusBar | DisplayElements.Sources;
      }

      return elements;
    }

    /// <summary>
    /// The entities that the changed elements touch, so the change is queued for sync.
    /// </summary>
    public static SyncEntity ToSyncEntity(this DisplayElements displayElements, Constant.SourceType sourceType) {
      SyncEntity syncEntity = SyncEntity.None;

      if ((displayElements & (DisplayElements.LinkList | DisplayElements.LinkView)) != 0) {
        syncEntity |= SyncEntity.Link;
      }
      if (displayElements.HasFlag(DisplayElements.LinkNotes)) {
        syncEntity |= SyncEntity.LinkNote;
      }
      // Which placements a change of the link list touches is decided by the current source type.
      // Other source types add nothing.
      if (displayElements.HasFlag(DisplayElements.LinkList)) {
        switch (sourceType) {
          case Constant.SourceType.Folder:
            syncEntity |= SyncEntity.FolderPage;
            break;
          case Constant.SourceType.Tags:
            syncEntity |= SyncEntity.TagPage;
            break;
          case Constant.SourceType.View:
            // A view takes a link out of its folders and its tags, so both are synced.
            syncEntity |= SyncEntity.TagPage | SyncEntity.FolderPage;
            break;
        }
      }
      if ((displayElements & (DisplayElements.Tags | DisplayElements.TagsDefinitions | DisplayElements.LinkNamedTags)) != 0) {
        syncEntity |= SyncEntity.Tag;
      }
      if (displayElements.HasFlag(DisplayElements.LinkTags)) {
        syncEntity |= SyncEntity.TagPage;
      }
      if (displayElements.HasFlag(DisplayElements.Folders)) {
        syncEntity |= SyncEntity.Folder | SyncEntity.FolderPage;
      }
      // A link saved whole (the Edit Link window) may have new folders and tags, whatever the
      // current source.
      if ((displayElements & DisplayElements.Links) == DisplayElements.Links) {
        syncEntity |= SyncEntity.FolderPage | SyncEntity.TagPage;
      }
      // A placement may name a folder or tag made with it; the other document deletes a placement
      // whose folder or tag it does not hold, so those are synced too.
      if (syncEntity.HasFlag(SyncEntity.FolderPage)) {
        syncEntity |= SyncEntity.Folder;
      }
      if (syncEntity.HasFlag(SyncEntity.TagPage)) {
        syncEntity |= SyncEntity.Tag;
      }

      return syncEntity;
    }
  }
}
