namespace Linker.WPFGUI.WindowView.Options.Pages
{
    using System.Windows.Controls;
    using Linker.WPFGUI.WindowViewModel.Main.PanelLink;

    /// <summary>
    ///     Interaction logic for OptionPageDocument.xaml.
    /// </summary>
    public partial class OptionPageDocument
        : UserControl
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="OptionPageDocument"/> class.
        /// </summary>
        public OptionPageDocument()
        {
            // ViewModel casts DataContext to LinkViewModel. It gives null until DataContext is set
            // and throws InvalidCastException for any other type.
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
