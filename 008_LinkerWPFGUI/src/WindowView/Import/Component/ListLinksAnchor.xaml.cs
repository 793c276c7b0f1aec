/*
 * Code-behind for a user control that only loads its XAML and exposes DataContext as a
 * ListLinksAnchorModel through an explicit cast, which throws if DataContext holds another type.
 */
using System.Windows.Controls;
using Linker.WPFGUI.WindowViewModel.Import.Component;

namespace Linker.WPFGUI.WindowView.Import.Component
{
    /// <summary>
    /// Interaction logic for ListLinksAnchor.xaml
    /// </summary>
    public partial class ListLinksAnchor : UserControl
    {
        #region Constructors
        public ListLinksAnchor()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties
        public ListLinksAnchorModel ViewModel => (ListLinksAnchorModel) DataContext;
        #endregion Properties
    }
}
