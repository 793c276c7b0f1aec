/*
 * Declares the window's routed commands as static RoutedUICommand instances, grouped by what they
 * act on: panel switching, folders, links, tags, generic item editing, content and locations,
 * background jobs, automatic filing, and import and export dialogs. Each command is built from a
 * name, a display text, this class as owner type and a gesture collection, and a WPF MenuItem
 * bound to a command without its own header shows that display text. A routed command holds no
 * logic of its own: invoking it raises routed events that travel up the element tree until a
 * CommandBinding for the same instance handles Executed and CanExecute. Only EditItem and
 * DeleteItem carry keyboard gestures, and every other command gets an empty collection.
 */
using System.Windows.Input;

namespace Linker.WPFGUI.Commands
{
    /// <summary>
    /// Bindings match routed commands by instance, not by name, so handlers and callers must use
    /// these very fields rather than new commands that happen to share a name.
    /// </summary>
    public class LocalCommands
    {
        /// <summary>
        /// Panel commands; with empty gesture collections they can only be invoked from controls
        /// bound to them or from code.
        /// </summary>
        public static RoutedUICommand ShowSourcePanel = new RoutedUICommand("ShowSourcePanel", "Shown Source Panel", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand ShowLinkPanel = new RoutedUICommand("ShowLinkPanel", "Shown Link Panel", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand ShowUtilityPanel = new RoutedUICommand("ShowUtilityPanel", "Shown Utility Panel", typeof(LocalCommands), new InputGestureCollection());

        /// <summary>
        /// Folder commands for adding, moving, copying and merging folders and for clearing out
        /// empty or duplicate folders.
        /// </summary>
        public static RoutedUICommand AddFolder = new RoutedUICommand("AddFolder", "Add Folder", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MoveFolderToParent = new RoutedUICommand("MoveFolderToParent", "Move Folder To Parent", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand CopyFolderToFolder = new RoutedUICommand("CopyFolderToFolder", "Copy Folder To Folder", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MoveFolderToFolder = new RoutedUICommand("MoveFolderToFolder", "Move Folder To Folder", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MergeFoldersChildren = new RoutedUICommand("MergeFoldersChildren", "Merge Folders Children", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MergeFolderIntoParent = new RoutedUICommand("MergeFolderIntoParent", "Merge Folder Into Parent", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MergeFolderToFolder = new RoutedUICommand("MergeFolderToFolder", "Merge Folder To Folder", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand RemoveEmptyFolders = new RoutedUICommand("RemoveEmptyFolders", "Remove Empty Folders", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand RemoveDuplicateFolders = new RoutedUICommand("RemoveDuplicateFolders", "Remove Duplicate Folders", typeof(LocalCommands), new InputGestureCollection());

        /// <summary>
        /// Link commands, covering the site and online link variants and filing links into folders
        /// or constructs, either as added copies or as moves.
        /// </summary>
        public static RoutedUICommand AddLink = new RoutedUICommand("AddLink", "Show Link Panel", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MakeLinkSiteLink = new RoutedUICommand("MakeLinkSiteLink", "Make Link Site Link", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand AddLinkSiteLink = new RoutedUICommand("AddLinkSiteLink", "Add Link Site Link", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MakeLinkOnlineLink = new RoutedUICommand("MakeLinkOnlineLink", "Make Link Online Link", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand AddLinkOnlineLink = new RoutedUICommand("AddLinkOnlineLink", "Add Link Online Link", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand AddLinksToFolder = new RoutedUICommand("AddLinksToFolder", "Add Links To Folder", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MoveLinksToFolder = new RoutedUICommand("MoveLinksToFolder", "Move Links To Folder", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand AddLinksToConstruct = new RoutedUICommand("AddLinksToConstruct", "Add Links To Construct", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MoveLinksToConstruct = new RoutedUICommand("MoveLinksToConstruct", "Move Links To Construct", typeof(LocalCommands), new InputGestureCollection());

        /// <summary>
        /// Tag commands for adding and merging tags and for clearing out empty or duplicate tags.
        /// </summary>
        public static RoutedUICommand AddTag = new RoutedUICommand("AddTag", "Add Tag", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MergeTags = new RoutedUICommand("MergeTags", "Merge Tags", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand RemoveEmptyTags = new RoutedUICommand("RemoveEmptyTags", "Remove Empty Tags", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand RemoveDuplicateTags = new RoutedUICommand("RemoveDuplicateTags", "Remove Duplicate Tags", typeof(LocalCommands), new InputGestureCollection());

        /// <summary>
        /// Ctrl+E sits in the command's own InputGestures, so the shortcut works wherever the route
        /// reaches a CommandBinding for EditItem, with no separate KeyBinding needed.
        /// </summary>
        public static RoutedUICommand EditItem = new RoutedUICommand("EditItem", "Edit Item", typeof(LocalCommands), new InputGestureCollection { new KeyGesture(Key.E, ModifierKeys.Control) });
        /// <summary>
        /// The bare Delete key, with no modifier, is tied to DeleteItem in the same way as the
        /// Ctrl+E gesture above.
        /// </summary>
        public static RoutedUICommand DeleteItem = new RoutedUICommand("DeleteItem", "Delete Item", typeof(LocalCommands), new InputGestureCollection { new KeyGesture(Key.Delete) });

        /// <summary>
        /// Commands acting on content and on copying or moving a location into a construct.
        /// </summary>
        public static RoutedUICommand DeleteContent = new RoutedUICommand("DeleteContent", "Delete Content", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand CopyLocationToConstruct = new RoutedUICommand("CopyLocationToConstruct", "Copy Location To Construct", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand MoveLocationToConstruct = new RoutedUICommand("MoveLocationToConstruct", "Move Location To Construct", typeof(LocalCommands), new InputGestureCollection());

        /// <summary>
        /// Commands that start link checking, icon fetching, automatic filing of links and a sync.
        /// </summary>
        public static RoutedUICommand StartCheckLinks = new RoutedUICommand("StartCheckLinks", "Start Check Links", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand StartFetchIcons = new RoutedUICommand("StartFetchIcons", "Start Fetch Icons", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand StartAutoFileLinks = new RoutedUICommand("StartAutoFileLinks", "Start Auto File Links", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand StartSync = new RoutedUICommand("StartSync", "Start Sync Now", typeof(LocalCommands), new InputGestureCollection());

        /// <summary>
        /// Command that opens the editor for automatic filing.
        /// </summary>
        public static RoutedUICommand ShowEditAutoFile = new RoutedUICommand("ShowEditAutoFile", "Show Edit Automatic Filing", typeof(LocalCommands), new InputGestureCollection());

        /// <summary>
        /// Commands that open the import dialogs for exchange, external and site sources and the
        /// external export dialog.
        /// </summary>
        public static RoutedUICommand ShowImportExchange = new RoutedUICommand("ShowImportExchange", "Show Exchange Import", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand ShowImportExternal = new RoutedUICommand("ShowImportExternal", "Show External Import", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand ShowImportSite = new RoutedUICommand("ShowImportSite", "Show Site Import", typeof(LocalCommands), new InputGestureCollection());
        public static RoutedUICommand ShowExportExternal = new RoutedUICommand("ShowExportExternal", "Show External Export", typeof(LocalCommands), new InputGestureCollection());
    }
}
