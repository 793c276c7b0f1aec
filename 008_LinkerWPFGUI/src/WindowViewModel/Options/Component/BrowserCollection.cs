/*
 * Wraps each BrowserSource model in an ItemSelect item, using the factory that is passed to the
 * base collection.
 */
using Linker.WPFGUI.Model.DataBind;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace Linker.WPFGUI.WindowViewModel.Options.Component
{
    public class BrowserCollection : BoundItemCollectionSelect<BrowserSource, ItemSelect<BrowserSource>>
    {
        public BrowserCollection()
            : base(model => new ItemSelect<BrowserSource>(model))
        {}
    }
}
