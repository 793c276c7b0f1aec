/*
 * Converts a scanned site page's status into an image: existing pages show a valid link, missing
 * pages a broken one, and both error and masked pages the error image.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Linker.Engine.AsyncOperation.SiteScan.Extras;

namespace Linker.WPFGUI.Converters
{
  [ValueConversion(typeof(SitePage.Status), typeof(string))]
  public class SiteEntityStatusToImageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Setup the default image
      string strResource = "imageUnknown";

      // The value is unboxed directly, so it must be a SitePage.Status; null or another type
      // throws here. Unlisted statuses keep the unknown image.
      switch ((SitePage.Status)value)
      {
        case SitePage.Status.Exiting:
          strResource = "imageLinkValid";
          break;

        case SitePage.Status.Missing:
          strResource = "imageLinkBroken";
          break;

        case SitePage.Status.Error:
          strResource = "imageLinkError";
          break;
        case SitePage.Status.Masked:
          strResource = "imageLinkError";
          break;
      }

      // Return either the Application level image resource, or null
      return Application.Current.TryFindResource(strResource) as ImageSource;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
