/*
 * Code-behind that builds the control's XAML content and gives typed access to its DataContext as
 * a TagSelectModel.
 */
using System.Windows.Controls;
using Linker.WPFGUI.ComponentViewModel;

namespace Linker.WPFGUI.ComponentView
{
    public partial class TagSelect
    {
        //--------------------------------
        // Constructors
        //--------------------------------
        #region Constructors
        public TagSelect()
        {
            // The ViewModel getter re-casts DataContext each time: null while unset,
            // InvalidCastException for any other type.
            InitializeComponent();
        }
        #endregion

        //--------------------------------
        // Properties
        //--------------------------------
        #region Properties

        public TagSelectModel ViewModel => (TagSelectModel)DataContext;

        #endregion
    }
}
