/*
 * Enums for the source panel: which page is shown and which kind of source.
 */
namespace Linker.WPFGUI.Constant
{
    // Source Panel -----
    public enum SourcePage
    {
        Folders,
        Tags,
        Views,
        Filter,
    }

    public enum SourceType
    {
        Folder,
        Tags,
        View,
        Construct,
    }
}
