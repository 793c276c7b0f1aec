/*
 * Code-behind for a filter panel user control. It exposes its DataContext as a typed view model
 * and, during construction, registers a set of routed command bindings that starts out empty.
 * Clicking the panel pulls keyboard focus to it, and a text box whose visibility changes takes
 * focus and selects its text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain;

namespace Linker.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// Interaction logic for LinkSourcePanelFilter.xaml
    /// </summary>
    public partial class LinkSourcePanelFilter : UserControl, IViewModelContainer
    {
        #region Properties
            /// <summary>
            /// This is a hard cast: a null DataContext gives null, and a DataContext of any other
            /// type throws InvalidCastException on every read.
            /// </summary>
            [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")] [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global")]
            public LinkSourceViewModelFilter ViewModel => (LinkSourceViewModelFilter)DataContext;

            /// <summary>
            /// The 'as' cast yields null instead of throwing when DataContext is not a
            /// LinkSourceViewModel.
            /// </summary>
            public BaseViewModel LocalViewModel => DataContext as LinkSourceViewModel;

            /// <summary>
            /// Created on the first read of RoutedCommandBindings and reused after that, so every
            /// caller gets the same collection.
            /// </summary>
            private CommandBindingCollection _routedCommandBindings = null;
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
        #endregion //Properties

        #region Constructor
            public LinkSourcePanelFilter()
            {
                InitializeComponent();
                // AddRange copies only the bindings present at this moment into the control's
                // CommandBindings, so entries added to RoutedCommandBindings later are never
                // registered.
                CommandBindings.AddRange( RoutedCommandBindings );
            }
        #endregion //Constructor

        #region Events
            // Side panel
            protected override void OnMouseDown(MouseButtonEventArgs e)
            {
                Focus();
                base.OnMouseDown(e);
            }

            private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                // IsVisibleChanged also fires when the box is hidden, and Focus fails on a hidden
                // box. SelectAll lets new typing replace the old text.
                if (sender is TextBox tb)
                {
                    tb.Focus();
                    tb.SelectAll();
                }
            }
        #endregion //Events
    }
}
