/*
 * Turns an integer link state into a background brush: two special values get fixed colours, and
 * other values fade a light green by age.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;
using System.Drawing;

using System.Globalization;

using Linker.Engine.Constant;
using Linker.Engine.Model;
using static Linker.Storage.Contract.Model.LinkEdit;

namespace Linker.WPFGUI.Converters
{
  [ValueConversion(typeof(int), typeof(SolidColorBrush))]
  public class LinkStateToBrushConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      SolidColorBrush brushResult = null;

      if (value is int)
      {
        int iValue = (int)value;

        switch(iValue)
        {
          case (int)LinkPropertyValue.Expired:
            brushResult = new SolidColorBrush(System.Windows.Media.Colors.Pink);
            break;

          case (int)LinkPropertyValue.New:
            brushResult = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
            break;

          default:
            // Other values are read against RecentWindow.TotalDays, so alpha falls linearly as the
            // value grows; with a window of 10 days, a value of 5 gives ratio 0.5 and alpha
            // (byte)127.5, which is 127.
            double dRatio = 1 - ((double)iValue / RecentWindow.TotalDays);
            // At or beyond the window the ratio is zero or negative, so no brush is made and null
            // is returned, as it is for a non-int value.
            if (dRatio > 0d)
              brushResult = new SolidColorBrush(
                System.Windows.Media.Color.FromArgb((byte)(dRatio * 255d),
                System.Windows.Media.Colors.LightGreen.R,
                System.Windows.Media.Colors.LightGreen.G,
                System.Windows.Media.Colors.LightGreen.B));
            break;
        }
      }

      return brushResult;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
