/*
 * Code-behind that builds the control's XAML content and gives typed access to its DataContext as
 * a FolderSelectMultiModel.
 */
using System.Windows.Controls;
using Linker.WPFGUI.ComponentViewModel;

namespace Linker.WPFGUI.ComponentView
{
    public partial class FolderSelectMulti
    {
        //--------------------------------
        // Constructors
        //--------------------------------
        #region Constructors
        public FolderSelectMulti()
        {
            // ViewModel casts on every read, so it is null while DataContext is unset and throws
            // InvalidCastException if DataContext holds another type.
            InitializeComponent();
        }
        #endregion

        //--------------------------------
        // Properties
        //--------------------------------
        #region Properties

        public FolderSelectMultiModel ViewModel => (FolderSelectMultiModel)DataContext;

        #endregion
    }
}
