using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.WindowViewModel.Main.Model;


namespace Linker.WPFGUI.WindowViewModel.Main.Interface
{
  /// <summary>
  /// Uniform contract towards link panels - for our updates to interact with.
  /// </summary>
  public interface ILinkPanel : IRefreshableLinks
  {
    #region - Interface - Properties

    /// <summary>
    /// Shared contract of the main link panels, each identified by its panel type.
    /// </summary>
    bool IsLarge { get; }
    LinkPanelType PanelType { get; }
    #endregion
  }
}
