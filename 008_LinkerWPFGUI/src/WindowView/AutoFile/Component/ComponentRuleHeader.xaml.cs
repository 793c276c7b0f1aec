/*
 * Code-behind that builds the component's XAML content and reads its DataContext back as a
 * ComponentRuleHeaderModel through a typed property.
 */
using System.Windows.Controls;
using Linker.WPFGUI.WindowViewModel.AutoFile.Component;

namespace Linker.WPFGUI.WindowView.AutoFile.Component
{
    public partial class ComponentRuleHeader
    {
        //--------------------------------
        // Constructors
        //--------------------------------
        #region Constructors
        public ComponentRuleHeader()
        {
            // ViewModel performs a fresh cast on each access, returning null while DataContext is
            // unset and throwing InvalidCastException if it holds any other type.
            InitializeComponent();
        }
        #endregion
        //--------------------------------
        // Properties
        //--------------------------------
        #region Properties

        public ComponentRuleHeaderModel ViewModel => (ComponentRuleHeaderModel)DataContext;

        #endregion
    }
}
