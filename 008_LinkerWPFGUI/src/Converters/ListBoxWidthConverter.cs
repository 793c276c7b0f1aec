/*
 * Adds a settable Offset to a bound double in one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Linker.WPFGUI.Converters
{
  [ValueConversion(typeof(double), typeof(double))]
  public class ListBoxWidthConverter : IValueConverter
  {
    /// <summary>
    /// May be negative to shrink the value: 200 with Offset -20 yields 180.
    /// </summary>
    public double Offset { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is double)
      {
        return (double)value + this.Offset;
      }
      else
      {
        // Non-double input passes through unchanged.
        return value;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
  }
}
