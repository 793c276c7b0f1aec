/*
 * A link source that is also a tag container, adding commands to merge tags and to remove empty
 * ones.
 */
using System.Windows.Input;

namespace Linker.WPFGUI.Interfaces
{
    public interface ISourceLinkTags : ISourceLink, ITagContainer
    {
        # region - Interface - Commands

        // Change
        ICommand CommandTagsMerge { get; }
        ICommand CommandTagsRemoveEmpty { get; }
        #endregion
    }
}
