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
    /// Reverse mapping; it is not an exact inverse. For example, Links maps to Links, but Links
    /// maps back to Links plus SubFolders.
    /// </summary>
    public static SyncEntity ToSyncEntity(this DisplayElements displayElements, Constant.SourceType sourceType) {
      SyncEntity syncEntity = SyncEntity.None;

      if (displayElements.HasFlag(DisplayElements.Links)) {
        syncEntity |= SyncEntity.Link;
      }
      if (displayElements.HasFlag(DisplayElements.Details)) {
        syncEntity |= SyncEntity.SelectedLink;
      }
      // Which entity the sub-folder area depends on is decided by the current source type. Other
      // source types add nothing.
      if (displayElements.HasFlag(DisplayElements.SubFolders)) {
        switch (sourceType) {
          case Constant.SourceType.Folder:
            syncEntity |= SyncEntity.Folder;
            break;
          case Constant.SourceType.Tags:
            syncEntity |= SyncEntity.Tag;
            break;
          case Constant.SourceType.View:
            // A view can mix tags, folders and search, so all three are synced.
            syncEntity |= SyncEntity.Tag | SyncEntity.Folder | SyncEntity.Search;
            break;
        }
      }
      if (displayElements.HasFlag(DisplayElements.SearchText)) {
        syncEntity |= SyncEntity.Search;
      }
      if (displayElements.HasFlag(DisplayElements.SelectedTab)) {
        // The selected tab can show link or tag data, so both are synced.
        syncEntity |= SyncEntity.SelectedLink | SyncEntity.Tag;
      }
      if (displayElements.HasFlag(DisplayElements.StatusBar)) {
        syncEntity |= SyncEntity.SourceInformation;
      }

      return syncEntity;
    }
  }
}
