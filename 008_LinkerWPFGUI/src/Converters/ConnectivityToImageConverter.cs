/*
 * Maps a connectivity flag to an application image resource for one-way bindings.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System.Globalization;

namespace Linker.WPFGUI.Converters
{
  [ValueConversion(typeof(bool), typeof(ImageSource))]
  public class ConnectivityToImageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      string strResource = "imageError";

      // Only a boxed true selects the link image; false, null or any non-bool value keeps the
      // error image.
      if (value is bool && (bool)value == true)
        strResource = "imageEarthLink";

      return ((ImageSource)Application.Current.FindResource(strResource));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
