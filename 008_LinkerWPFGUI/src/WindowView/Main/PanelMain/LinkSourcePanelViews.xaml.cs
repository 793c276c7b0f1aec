/*
 * Code-behind for a panel user control that exposes its data context as typed view models and
 * moves keyboard focus on mouse clicks. The constructor builds the XAML tree, then merges the
 * control's own command binding collection into its CommandBindings.
 */
using Linker.WPFGUI.WindowViewModel.Main;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Linker.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// Interaction logic for LinkSourcePanelViews.xaml
    /// </summary>
    public partial class LinkSourcePanelViews : UserControl, IViewModelContainer
    {
        /// <summary>
        /// Backing field for RoutedCommandBindings, created on first read.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        public LinkSourcePanelViews()
            : base()
        {
            InitializeComponent();

            // The shown getter only creates an empty collection, so any bindings come from
            // whatever adds to it.
            this.CommandBindings.AddRange(RoutedCommandBindings);
        }

        public LinkSourceViewModelViews ViewModel
        {
            // A direct cast, so this yields null for a null DataContext but throws for a
            // DataContext of any other type.
            get { return (LinkSourceViewModelViews)this.DataContext; }
        }

        public BaseViewModel LocalViewModel
        {
            // Uses "as" with LinkSourceViewModel, so it returns null rather than throwing when
            // DataContext is not that type.
            get { return this.DataContext as LinkSourceViewModel; }
        }

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                _routedCommandBindings ??= new CommandBindingCollection();

                return _routedCommandBindings;
            }
        }
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Focuses the control before base handling, so a click on empty panel area takes
            // focus.
            this.Focus();

            base.OnMouseDown(e);
        }

        private void Views_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Non-ListBox senders are ignored; a ListBox sender gets focus on the preview phase,
            // before its items handle the press.
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                listBox.Focus();
            }
        }
    }
}
