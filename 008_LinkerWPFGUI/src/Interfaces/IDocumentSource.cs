/*
 * A view model that exposes the LinkerDocument it is bound to.
 */
using Linker.Engine.Document;

namespace Linker.WPFGUI.Interfaces
{
    public interface IDocumentSource : WelmeLio.Core.MVVM.Interface.IViewModel
    {
        LinkerDocument LinkerDocument { get; }
    }
}
