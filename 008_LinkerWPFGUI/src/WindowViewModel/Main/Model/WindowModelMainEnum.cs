using System.Windows;


namespace Linker.WPFGUI.WindowViewModel.Main.Model
{
    /// <summary>
    /// Determines which panel type we are using.
    /// </summary>
    public enum LinkPanelType
    {
        /// <summary>
        /// Content kinds the main panel can show; None shows no panel.
        /// </summary>
        Link,
        Tags,
        Notes,
        Page,
        Content,
        AutoFile,
        Construct,
        None,
    }

    /// <summary>
    /// Quick panel choices; None hides it.
    /// </summary>
    public enum QuickPanelType
    {
        QuickAdd,
        Tasks,
        None
    }
}
