/*
 * Exposes the current SourceSelection together with its SourceType: Folder, Tags, View or
 * Construct.
 */
using Linker.Engine.Model;
using Linker.WPFGUI.Constant;

namespace Linker.WPFGUI.Interfaces
{
    public interface ISourceSelector
    {
        #region - Interface - Properties

        SourceSelection Selection { get; }

        SourceType SourceType { get; }
        #endregion
    }
}
