namespace Linker.WPFGUI.Converters
{
    using Linker.WPFGUI.Constant;
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    ///     An image converter for source pages.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [ValueConversion(typeof(SourcePage), typeof(ImageSource))]
    public class PageToImageConverter
        : IValueConverter
    {
        #region IValueConverter Members 

        /// <summary>
        ///     Converts source pages to images.
        /// </summary>
        /// <param name="value">The source page.</param>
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
            // Stays null for any input that maps to no resource key.
            ImageSource imgSource = null;
            string targetResource = string.Empty;

            // Values that are not a SourcePage, including null, skip the switch and leave the key
            // empty. Null is then returned without a resource lookup.
            if (value is SourcePage sourcePage)
            {
                // Pages without a case below also produce null rather than a default image.
                switch (sourcePage)
                {
                    case SourcePage.Folders:
                        targetResource = "imageFolder";
                        break;

                    case SourcePage.Tags:
                        targetResource = "imageTag";
                        break;

                    case SourcePage.Views:
                        targetResource = "imageFolderDocument2";
                        break;
                    
                    case SourcePage.Filter:
                        targetResource = "imageBinocular";
                        break;
                }
            }

            if (!string.IsNullOrEmpty(targetResource))
            {
                // FindResource throws when a key is missing from the application resources, so
                // every key above must be defined there.
                imgSource = (ImageSource)Application.Current.FindResource(targetResource);
            }

            return imgSource;
        }

        /// <summary>
        ///     Reverse converts images to source pages (not implemented).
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
