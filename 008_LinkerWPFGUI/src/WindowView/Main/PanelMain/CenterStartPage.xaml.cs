/*
 * Hosts the start page with a typed accessor for its CenterStartPageModel data context; a mouse
 * press takes keyboard focus so routed commands start from this control.
 */
using System.Windows.Input;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain;

namespace Linker.WPFGUI.WindowView.Main.PanelMain
{
    public partial class CenterStartPage
    {
        private CommandBindingCollection _routedCommandBindings;

        public CenterStartPage()
        {
            InitializeComponent();

            CommandBindings.AddRange(RoutedCommandBindings);

        }


        public CenterStartPageModel ViewModel => (CenterStartPageModel)DataContext;


        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    // The collection is empty, so the constructor's AddRange adds nothing and
                    // every routed command passes on to ancestor bindings.
                    _routedCommandBindings = new CommandBindingCollection
                    {
                    };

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
