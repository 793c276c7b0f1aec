namespace Linker.WPFGUI.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Linker.Engine.Shared;

    /// <summary>
    ///     A brush converter for colours.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [ValueConversion(typeof(int), typeof(LinearGradientBrush))]
    public class ColorToBrushConverter : IValueConverter
    {
        #region IValueConverter Members 

        /// <summary>
        ///     Converts colours to brush objects.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>The <see cref="LinearGradientBrush"/>.</returns>
        public object Convert(
            object value, 
            Type targetType, 
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            Color targetColor;
            // Height of each edge band as a fraction of the brush: 1/20 = 0.05.
            const double half = 1.0 / 20.0;
            double pos1 = 0.0;
            double pos2 = 1.0;
            // The points (0,0) to (0,1) run the gradient vertically, top to bottom of the
            // element's bounds.
            var gradient = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1)
                };

            if (value is int)
            {
                targetColor = DisplayColor.IntToColor((int)value);
            }
            else
            {
                // Non-int input, including null, leaves the middle band transparent while the edge
                // bands still draw.
                targetColor = Colors.Transparent;
            }

            // Stops sit at 0, 0.05, 0.95 and 1. WhiteSmoke fades into the colour over the top 5%,
            // the colour stays solid in between, then it fades to DimGray over the bottom 5%.
            gradient.GradientStops.Add(new GradientStop(Colors.WhiteSmoke, pos1));
            gradient.GradientStops.Add(new GradientStop(targetColor, pos1 + half));
            gradient.GradientStops.Add(new GradientStop(targetColor, pos2 - half));
            gradient.GradientStops.Add(new GradientStop(Colors.DimGray, pos2));

            // A new brush is built on every call.
            return gradient;
        }

        /// <summary>
        ///     Reverse converts brush objects to colours (not implemented).
        /// </summary>
        /// <param name="value">Unused.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>Not implemented.</returns>
        /// <exception cref="NotSupportedException">Reverse convert not implemented.</exception>
        public object ConvertBack(
            object value, 
            Type targetType, 
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
