/*
 * Attached boolean property for a Fluent Ribbon. When it is set to true, the ribbon's selected tab
 * and WindowMainModel.CurrentCommandTab are kept in step in both directions. The view model is
 * read from the ribbon's DataContext at the moment the property changes, so DataContext must
 * already hold it by then. Later DataContext changes are not followed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using Linker.WPFGUI.WindowViewModel.Main;
using WelmeLio.Core.Common;

namespace Linker.WPFGUI.WindowView.Main.Behaviours
{
    public static class RibbonCurrentTabProperty
    {
        #region Main
        /// <summary>
        /// Defaults to false, so no synchronisation happens until the property is set to true on a
        /// ribbon.
        /// </summary>
        public static readonly DependencyProperty SyncCurrentTabIndexProperty =
            DependencyProperty.RegisterAttached("SyncCurrentTabIndex",
                typeof(bool),
                typeof(RibbonCurrentTabProperty),
                new UIPropertyMetadata(false, OnSyncCurrentTabIndexChanged));

        public static bool GetSyncCurrentTabIndex(Ribbon ribbon)
        {
            return (bool)ribbon.GetValue(SyncCurrentTabIndexProperty);
        }

        public static void SetSyncCurrentTabIndex(Ribbon ribbon, bool value)
        {
            ribbon.SetValue(SyncCurrentTabIndexProperty, value);
        }

        private static void OnSyncCurrentTabIndexChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // Only Ribbon targets and bool values are acted on; any other target or value is
            // ignored.
            if (!(depObj is Ribbon ribbon)) return;
            if (!(e.NewValue is bool)) return;

            WindowMainModel windowMainViewModel = ribbon.DataContext as WindowMainModel;

            // Ribbon to view model: each tab change copies the ribbon's SelectedTabIndex into
            // CurrentCommandTab.
            SelectionChangedEventHandler selectionChanged = (sender, args) =>
            {
                if (sender is Ribbon obj && windowMainViewModel != null)
                {
                    windowMainViewModel.CurrentCommandTab = obj.SelectedTabIndex;
                }
            };


            // View model to ribbon: only CurrentCommandTab notifications move the ribbon's
            // selection, and other property changes are ignored.
            PropertyChangedEventHandler notificationChanged = (sender, args) =>
            {
                if (windowMainViewModel != null && args.PropertyName == nameof(windowMainViewModel.CurrentCommandTab))
                {
                    ribbon.SelectedTabIndex = windowMainViewModel.CurrentCommandTab;
                }
            };

            if ((bool)e.NewValue)
            {
                ribbon.SelectedTabChanged += selectionChanged;
                // With no view model only the ribbon handler is attached, and its null check makes
                // it do nothing.
                if(windowMainViewModel != null) windowMainViewModel.PropertyChanged += notificationChanged;
            }
            else
            {
                ribbon.SelectedTabChanged -= selectionChanged;
                if (windowMainViewModel != null) windowMainViewModel.PropertyChanged -= notificationChanged;
            }
        }
        #endregion Main

        
    }
}
