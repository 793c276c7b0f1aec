namespace Linker.WPFGUI.Converters
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media;
    using Linker.Engine.Shared;

    /// <summary>
    ///     A colour converter for values.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [ValueConversion(typeof(int), typeof(Color))]
    public class ValueToColorConverter : IValueConverter
    {
        #region IValueConverter Members 

        /// <summary>
        ///     Converts values to colours.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>The <see cref="Color"/>.</returns>
        public object Convert(
            object value, 
            Type targetType, 
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Non-int input, including null, yields a transparent colour rather than an exception.
            Color targetColor = Colors.Transparent;

            if (value is int)
            {
                // The stored int becomes a Color through DisplayColor, and ConvertBack uses its
                // ColorToInt counterpart.
                targetColor = DisplayColor.IntToColor((int)value);
            }

            return targetColor;
        }

        /// <summary>
        ///     Reverse converts colours to values.
        /// </summary>
        /// <param name="value">The colour.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>The value, or <code>0</code> if the input is not a colour.</returns>
        public object ConvertBack(
            object value, 
            Type targetType, 
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Any input that is not a Color writes 0 back to the source.
            int convertedValue = 0;

            if (value is Color)
            {   
                convertedValue = DisplayColor.ColorToInt((Color)value);
            }

            return convertedValue;
        }

        #endregion
    }
}
