/*
 * Code-behind whose constructor builds the view's XAML content; it declares no typed view-model
 * accessor.
 */
using System.Windows.Controls;

namespace Linker.WPFGUI.WindowView.AutoFile.View
{
    public partial class Options_Home
    {
        //--------------------------------
        // Constructors
        //--------------------------------
        #region Constructors
        public Options_Home()
        {
            InitializeComponent();
        }
        #endregion
    }
}
