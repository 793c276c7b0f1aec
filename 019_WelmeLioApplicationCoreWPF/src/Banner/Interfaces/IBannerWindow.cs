namespace WelmeLio.ApplicationCore.WPF.Banner.Interfaces
{
  /// <summary>
  /// A window that shows banner messages in an items control named "tStack".
  /// </summary>
  public interface IBannerWindow
  {
  }
}
