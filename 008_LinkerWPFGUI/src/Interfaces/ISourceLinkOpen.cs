using Linker.Storage.Contract.Interface.Storage;

namespace Linker.WPFGUI.Interfaces
{
    /// <summary>
    /// A source that allows collecting information about how links are "opening".
    /// For example we might be monitoring the number of clicked links, the LastClicked time.
    /// </summary>
    public interface ISourceLinkOpen : ISourceLink
    {
        #region - Interface - Properties

        /// <summary>
        /// Determine how our collection of links will behave when mouse clicking on a link.
        /// </summary>
        OpenType? ViewSelected { get; }

        #endregion
    }
}
