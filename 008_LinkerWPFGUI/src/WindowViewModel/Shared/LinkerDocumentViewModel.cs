/*
 * Base for component view models that work on a LinkerDocument. Setting the document runs
 * OnDocumentChanging before the swap and OnDocumentChanged after it; subclasses can override both
 * hooks. Disposal clears the document, so those hooks also run at teardown. AlignModels fetches
 * the document from the zone registry, and registry add and remove events are passed to the
 * SetIfType and ResetIfType extensions with this property as target.
 */
using Linker.Engine.Document;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Extensions;
using System.Linq.Expressions;

namespace Linker.WPFGUI.WindowViewModel.Shared
{
    public abstract class LinkerDocumentViewModel : BaseComponentViewModel
    {
        LinkerDocument _linkerDocument;

        protected LinkerDocumentViewModel(ZoneBase zoneParent) : base(zoneParent)
        {
            InDesignMode();
        }

        protected override void DisposeObject()
        {
            InDesignMode();
            // Cleared before base disposal, so OnDocumentChanging still sees the old document and
            // OnDocumentChanged sees null.
            LinkerDocument = null;
            base.DisposeObject();
        }

        protected bool HaveDocument => _linkerDocument != null;

        protected virtual void OnDocumentChanging()
        {

        }
        protected virtual void OnDocumentChanged()
        {

        }

        public LinkerDocument LinkerDocument
        {
            get => _linkerDocument;
            set
            {
                // Assigning an equal document runs neither hook.
                if (!Equals(_linkerDocument, value))
                {
                    OnDocumentChanging();
                    _linkerDocument = value;
                    OnDocumentChanged();
                }
            }
        }

        protected virtual void AlignModels()
        {
            LinkerDocument = Zone.Registery.Locate<LinkerDocument>();
        }

        protected override void OnRegistryModelAdded(object viewModel)
        {
            this.SetIfType<LinkerDocumentViewModel, LinkerDocument>(viewModel, (obj) => obj.LinkerDocument);
            base.OnRegistryModelAdded(viewModel);
        }
        protected override void OnRegistryModelRemoved(object viewModel)
        {
            this.ResetIfType<LinkerDocumentViewModel, LinkerDocument>(viewModel, (obj) => obj.LinkerDocument);
            base.OnRegistryModelRemoved(viewModel);
        }
    }
}
