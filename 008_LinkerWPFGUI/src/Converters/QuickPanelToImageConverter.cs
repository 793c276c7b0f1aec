namespace Linker.WPFGUI.Converters
{
    using Linker.WPFGUI.WindowViewModel.Main.Model;
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    ///     An image converter for quick panel types.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [ValueConversion(typeof(QuickPanelType), typeof(ImageSource))]
    public class QuickPanelToImageConverter : IValueConverter
    {
        #region IValueConverter Members 

        /// <summary>
        ///     Converts quick panel types to images.
        /// </summary>
        /// <param name="value">The quick panel type.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>The <see cref="ImageSource"/> or <code>null</code>.</returns>
        public object Convert(
            object value, 
            Type targetType, 
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Stays null unless a panel type maps to a resource key.
            ImageSource imgSource = null;
            string targetResource = string.Empty;

            // Only QuickAdd and Tasks have images. Other panel types, null and non-QuickPanelType
            // values return null without a lookup.
            if (value is QuickPanelType panelType)
            {
                switch (panelType)
                {
                    case QuickPanelType.QuickAdd:
                        targetResource = "imagePlus";
                        break;

                    case QuickPanelType.Tasks:
                        targetResource = "imageInformation";
                        break;
                }
            }

            // An empty key means no mapping was found, so the lookup that would throw is skipped.
            if (!string.IsNullOrEmpty(targetResource))
            {
                // FindResource throws if the key is absent from the application resources, so both
                // keys must be defined there.
                imgSource = (ImageSource)Application.Current.FindResource(targetResource);
            }

            return imgSource;
        }

        /// <summary>
        ///   <para>
        ///     Reverse converts images to quick panel types (not implemented).
        ///   </para>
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
