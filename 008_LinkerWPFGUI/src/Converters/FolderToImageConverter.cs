namespace Linker.WPFGUI.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Linker.Storage.Contract.Constant;
    using Linker.Storage.Contract.Model;
    using Linker.Storage.Contract.Model.Composite;

    /// <summary>
    ///     An image converter for folders.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [ValueConversion(typeof(Folder), typeof(ImageSource))]
    public class FolderToImageConverter
        : IValueConverter
    {
        #region IValueConverter Members 

        /// <summary>
        ///     Converts folders to images.
        /// </summary>
        /// <param name="value">The folder.</param>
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
            ImageSource imgSource = null;
            // This is the image for every value that is not the home folder. That includes null
            // and any object that is not a LinkViewFolder.
            string targetResource = "imageFolder";

            // Only a LinkViewFolder is checked, and its ID is compared with KnownFolder.Home to
            // pick the home image.
            if (value is LinkViewFolder folder
                && folder.ID == KnownFolder.Home)
            {
                targetResource = "imageHome";
            }

            if (!string.IsNullOrEmpty(targetResource))
            {
                // FindResource throws when the key is missing, so both imageFolder and imageHome
                // must exist in the application resources.
                imgSource = (ImageSource)Application.Current.FindResource(targetResource);
            }

            return imgSource;
        }

        /// <summary>
        ///     Reverse converts images to folders (not implemented).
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
