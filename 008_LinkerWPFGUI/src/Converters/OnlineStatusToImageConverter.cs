namespace Linker.WPFGUI.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Linker.Engine.Shared;
    using Linker.Storage.Contract.Constant;

    /// <summary>
    ///     An image converter for online states.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [ValueConversion(typeof(OnlineState), typeof(string))]
    public class OnlineStatusToImageConverter
        : IValueConverter
    {
        #region IValueConverter Members 

        /// <summary>
        ///     Converts online state to images.
        /// </summary>
        /// <param name="value">The online state.</param>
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
            string resourceKey = string.Empty;

            // Null, and any state without a case below, leaves the key empty.
            if (value != null)
            {
                // A non-null value must be a boxed OnlineState or its underlying integer type.
                // Anything else throws InvalidCastException at this cast.
                switch ((OnlineState)value)
                {
                    case OnlineState.Unknown:
                        resourceKey = "imageUnknown";
                        break;

                    case OnlineState.Online:
                        resourceKey = "imageLinkValid";
                        break;

                    case OnlineState.Offline:
                        resourceKey = "imageLinkBroken";
                        break;

                    case OnlineState.Error:
                        resourceKey = "imageLinkError";
                        break;

                    case OnlineState.Warning:
                        resourceKey = "imageLinkWarning";
                        break;
                }
            }

            try
            {
                // TryFindResource returns null for an unknown key instead of throwing. The as-cast
                // also gives null when the resource is not an ImageSource.
                return Application.Current.TryFindResource(resourceKey) as ImageSource;
            }
            catch (ResourceReferenceKeyNotFoundException)
            {
            }

            // Reached only when the lookup throws the caught exception, and the binding then
            // receives null.
            return null;
        }

        /// <summary>
        ///     Reverse converts images to online states (not implemented).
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
