namespace Linker.WPFGUI.WindowView.Options.Shared
{
    using System.Windows.Controls;
    using Linker.WPFGUI.Constant;
    using Linker.WPFGUI.WindowViewModel.Main.PanelLink;

    /// <summary>
    ///     Interaction logic for PanelBackgroundCheck.xaml.
    /// </summary>
    public partial class PanelBackgroundCheck
        : UserControl
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="PanelBackgroundCheck" /> class.
        /// </summary>
        public PanelBackgroundCheck()
        {
            // ViewModel casts DataContext directly to LinkViewModel. It gives null until
            // DataContext is set and throws InvalidCastException for any other type.
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public LinkViewModel ViewModel => (LinkViewModel)this.DataContext;

        #endregion
    }
}
