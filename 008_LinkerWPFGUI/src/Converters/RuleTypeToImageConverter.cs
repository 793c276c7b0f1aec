/*
 * Maps an auto-file RuleType to its application image for one-way bindings; move rules show a
 * folder and tag rules a tag.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Linker.Engine.AutoFile.Constants;

namespace Linker.WPFGUI.Converters
{
  [ValueConversion(typeof(RuleType), typeof(ImageSource))]
  public class RuleTypeToImageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      ImageSource imgResult = null;
      string strResource = string.Empty;

      if (value is RuleType)
      {
        switch ((RuleType)value)
        {
          case RuleType.LinkMove: strResource = "imageFolder"; break;
          case RuleType.LinkTag: strResource = "imageTag"; break;
          // Delete rules use the delete icon.
          case RuleType.LinkDelete: strResource = "imageDelete"; break;
        }
      }

      // Only a matched rule type reaches the lookup, so an unknown value or non-RuleType input
      // returns null without consulting resources.
      if(string.IsNullOrEmpty(strResource) == false)
        imgResult = ((ImageSource)Application.Current.FindResource(strResource));

      return imgResult;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
