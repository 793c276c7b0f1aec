/*
 * Shows the online sync manager's state as an image: stopped shows a cross, the login stages show
 * login images, synchronised shows a check and a failed sync an error.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;

using System.Globalization;

using Linker.Storage.Contract.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;

namespace Linker.WPFGUI.Converters
{
  [ValueConversion(typeof(OnlineState), typeof(string))]
  public class SyncStatusToImageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Setup empty resource
      string strResource = "imageCross";

      // The as-cast to a nullable enum yields null for null or any non-ManagerState value, which
      // then keeps the cross image.
      ManagerState? state_sync = value as ManagerState?;
      if (state_sync != null)
      {
        switch (state_sync)
        {
          case ManagerState.Stopped: strResource = "imageCross"; break;
          case ManagerState.Initializing: strResource = "imageLogin"; break;
          // A pending sync and its cleanup both show the busy arrow.
          case ManagerState.SyncPending: case ManagerState.SyncCleanup: strResource = "imageArrowCircle2"; break;
          case ManagerState.Synchronised: strResource = "imageCheck"; break;
          case ManagerState.InitializingFail: strResource = "imageLoginError"; break;
          case ManagerState.SyncFail: strResource = "imageError"; break;
        }
      }

      // A missing resource key gives null through TryFindResource, so the converter returns null
      // rather than an image.
      try
      {
        return Application.Current.TryFindResource(strResource) as ImageSource;
      }
      catch (ResourceReferenceKeyNotFoundException) { }
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
