/*
 * Picks an application image for a StoredStatus value in one-way bindings, falling back to the
 * cross image, and to null when the resource can't be found.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Linker.WPFGUI.Constant;

namespace Linker.WPFGUI.Converters
{
  [ValueConversion(typeof(StoredStatus), typeof(string))]
  public class HaveStoredToImageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Setup the default resource reference
      string strResource = "imageCross";

      // If the parameter is valid
      if (value is StoredStatus)
      {
        // A status not listed here, or a value that isn't a StoredStatus at all, keeps the cross
        // image set above.
        switch ((StoredStatus)value)
        {
          case StoredStatus.None: strResource = "imageCross"; break;

          case StoredStatus.LocalData: strResource = "imageFloppyDisk"; break;
          case StoredStatus.Internet: strResource = "imageEarthLink"; break;
          case StoredStatus.Checking: strResource = "imageArrowCircle2"; break;
        }
      }

      // TryFindResource returns null instead of throwing when the key is missing.
      return Application.Current.TryFindResource(strResource) as ImageSource;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
