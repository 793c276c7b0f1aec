/*
 * Backs the quick-add popup, whose text box submits on Return by running the view model's
 * CommandAddTextLinks and takes focus with its text selected whenever its visibility changes. Its
 * routed-command collection is empty, so routed commands pass through to ancestors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain;
using Linker.WPFGUI.WindowViewModel.Main.PanelPopup;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;

namespace Linker.WPFGUI.WindowView.Main.PanelPopup
{
    public partial class PanelQuickAdd : IViewModelContainer
    {
        private CommandBindingCollection _routedCommandBindings;

        public PanelQuickAdd()
        {
            InitializeComponent();

            CommandBindings.AddRange(RoutedCommandBindings);

        }


        public PanelQuickAddModel ViewModel => (PanelQuickAddModel)DataContext;
        public BaseViewModel LocalViewModel => DataContext as LinkSourceViewModel;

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

        private void TextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Only Return is intercepted; other keys reach the text box normally.
            switch (e.Key)
            {
                case Key.Return:
                    // The command runs with a null parameter only when it reports it can, and the
                    // key is marked handled either way, so the press stops here even when nothing
                    // is added.
                    if (ViewModel.CommandAddTextLinks.CanExecute(null))
                    {
                        ViewModel.CommandAddTextLinks.Execute(null);
                    }
                    e.Handled = true;
                    break;
            }
        }

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both showing and hiding, since e.NewValue is not checked; selecting all text
            // lets the first keystroke replace earlier input.
            if (sender is TextBox tb)
            {
                tb.Focus();
                tb.SelectAll();
            }
        }
    }
}
