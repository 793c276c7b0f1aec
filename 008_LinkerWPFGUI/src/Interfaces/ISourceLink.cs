/*
 * An empty marker interface that the filter, folder, tag and open link sources extend.
 */
namespace Linker.WPFGUI.Interfaces
{
    public interface ISourceLink
    {
    }
}
