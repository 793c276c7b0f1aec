namespace Linker.WPFGUI.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    ///     An image converter for activities.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [ValueConversion(typeof(bool), typeof(ImageSource))]
    public class ActivityToImageConverter
        : IValueConverter
    {
        #region IValueConverter Members 

        /// <summary>
        ///     Converts activities to images.
        /// </summary>
        /// <param name="value">If <code>true</code> then the activity is on, otherwise off.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>The <see cref="ImageSource"/>.</returns>
        public object Convert(
            object value, 
            Type targetType, 
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The off image is the default, so null, false and non-bool values all show the switch
            // as off.
            string targetResource = "imageSwitchOffLight";

            if (value is bool
                && (bool)value)
            {
                targetResource = "imageSwitchOn";
            }

            // A lookup always happens here. FindResource throws if either key is missing, so this
            // converter never returns null.
            return (ImageSource)Application.Current.FindResource(targetResource);
        }

        /// <summary>
        ///     Reverse converts images to activities (not implemented).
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
