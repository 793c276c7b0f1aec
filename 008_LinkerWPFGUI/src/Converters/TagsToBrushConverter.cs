/*
 * Builds a top-to-bottom gradient brush with one band per tag, each band rising from WhiteSmoke
 * into the tag's display colour and falling to DimGray at its end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;
using System.Drawing;

using System.Globalization;

using Linker.Engine.Shared;
using Linker.Storage.Contract.Model;

namespace Linker.WPFGUI.Converters
{
  [ValueConversion(typeof(System.Collections.Generic.IList<Linker.Storage.Contract.Model.Tag>), typeof(LinearGradientBrush))]
  public class TagsToBrushConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      LinearGradientBrush brushResult = null;

      System.Collections.Generic.IList<Tag> lstTags = value as System.Collections.Generic.IList<Tag>;

      double dTagLen;
      double dTagOffset = 0.05;

      // Create brush and setup
      brushResult = new LinearGradientBrush();
      brushResult.StartPoint = new System.Windows.Point(0, 0);
      brushResult.EndPoint = new System.Windows.Point(0, 1);

      // Check we have tags
      if (lstTags != null && lstTags.Count > 0)
      {
        // Calculate the percentiages
        dTagLen = 1d / lstTags.Count;
        // Each band spans 1/count of the height and its edges take a twentieth of that; with 4
        // tags a band is 0.25 and an edge 0.0125.
        dTagOffset = dTagLen / 20;

        // Iterate the tags
        for (int iIterate = 0; iIterate < lstTags.Count; iIterate++)
        {
          // DisplayColor.IntToColor turns the tag's stored integer into a media colour.
          System.Windows.Media.Color colColor = DisplayColor.IntToColor(lstTags[iIterate].DisplayColor);
          double dStart = dTagLen * iIterate;
          double dEnd = dTagLen * (iIterate + 1);

          // Four stops per band: for the second of 4 tags, WhiteSmoke at 0.25, the colour at
          // 0.2625 and 0.4875, and DimGray at 0.5.
          brushResult.GradientStops.Add(new GradientStop(Colors.WhiteSmoke, dStart));
          brushResult.GradientStops.Add(new GradientStop(colColor, dStart + dTagOffset));
          brushResult.GradientStops.Add(new GradientStop(colColor, dEnd - dTagOffset));
          brushResult.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.DimGray, dEnd));
        }
      }

      // If we have no stop points - add one
      if (brushResult.GradientStops.Count == 0)
        brushResult.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Transparent, 1));

      // Null or empty tags leave only the transparent stop added above, so the brush draws
      // nothing.
      return brushResult;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
