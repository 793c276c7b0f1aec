/*
 * Hosts the link source panel: the constructor attaches an empty, lazily created routed-command
 * collection, ViewModel casts the data context to LinkSourceViewModel, and a mouse press takes
 * keyboard focus.
 */
using System.Windows.Input;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;

namespace Linker.WPFGUI.WindowView.Main.PanelMain
{
    public partial class LinkSourcePanel : IViewModelContainer
    {
        private CommandBindingCollection _routedCommandBindings;

        public LinkSourcePanel()
        {
            InitializeComponent();

            CommandBindings.AddRange(RoutedCommandBindings);
        }


        public LinkSourceViewModel ViewModel => (LinkSourceViewModel)DataContext;
        /// <summary>
        /// Returns null instead of throwing when the data context is not a LinkSourceViewModel,
        /// unlike ViewModel above.
        /// </summary>
        public BaseViewModel LocalViewModel => DataContext as LinkSourceViewModel;

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection();
                }

                return _routedCommandBindings;
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }
    }
}
