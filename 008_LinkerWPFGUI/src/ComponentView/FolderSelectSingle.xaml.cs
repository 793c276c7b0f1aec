/*
 * Code-behind that builds the control's XAML content and exposes its DataContext, cast on each
 * read, as a FolderSelectSingleModel.
 */
using System.Windows.Controls;
using Linker.WPFGUI.ComponentViewModel;

namespace Linker.WPFGUI.ComponentView
{
    public partial class FolderSelectSingle
    {
        //--------------------------------
        // Constructors
        //--------------------------------
        #region Constructors
        public FolderSelectSingle()
        {
            // ViewModel gives null before a DataContext is assigned and throws
            // InvalidCastException if the DataContext is not a FolderSelectSingleModel.
            InitializeComponent();
        }
        #endregion
        //--------------------------------
        // Properties
        //--------------------------------
        #region Properties

        public FolderSelectSingleModel ViewModel => (FolderSelectSingleModel)DataContext;

        #endregion
    }
}
