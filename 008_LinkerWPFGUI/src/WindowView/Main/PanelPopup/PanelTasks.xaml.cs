/*
 * Hosts the tasks popup with a typed accessor for its PanelTasksModel data context, an empty
 * routed-command collection attached in the constructor, and focus taken on mouse press.
 */
using System.Windows.Input;
using Linker.WPFGUI.WindowViewModel.Main.PanelPopup;

namespace Linker.WPFGUI.WindowView.Main.PanelPopup
{
    public partial class PanelTasks
    {
        private CommandBindingCollection _routedCommandBindings;

        public PanelTasks()
        {
            InitializeComponent();

            CommandBindings.AddRange(RoutedCommandBindings);

        }


        /// <summary>
        /// Direct cast, so a data context of another type throws on access while a null one gives
        /// null.
        /// </summary>
        public PanelTasksModel ViewModel => (PanelTasksModel)DataContext;


        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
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
