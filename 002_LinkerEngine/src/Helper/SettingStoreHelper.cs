using Linker.Storage.Contract.Interface.Storage.Other;
using System;
using System.ComponentModel;
using System.Globalization;

namespace Linker.Engine.Helper
{
    /// <summary>
    /// Get and save setting storage values
    /// </summary>
    public static class SettingStoreHelper
    {
        /// <summary>
        /// Get value from storage given a default value if it is unset
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="settingStorage">Setting store</param>
        /// <param name="strType">Type of setting to get</param>
        /// <param name="strPath">Path of the value</param>
        /// <param name="objDefault">Default value if no existing</param>
        /// <returns>Store value, or default value if first run</returns>
        public static T GetValue<T>(this ISettingStorage settingStorage, string strType, string strPath, T objDefault)
        {
            // The default is returned when the setting is missing or empty, or when any conversion
            // fails.
            T value = objDefault;

            string setting = settingStorage.FetchSetting(strType, strPath);
            if (!string.IsNullOrEmpty(setting))
            {
                try
                {
                    var typeT = typeof(T);
                    if (typeT.IsEnum)
                    {
                        // Enum names match ignoring case, and numeric text also parses.
                        value = (T)Enum.Parse(typeT, setting, true);
                    }
                    else
                    {
                        TypeConverter descriptor = TypeDescriptor.GetConverter(typeof(T));
                        // Types whose converter cannot read strings fall back to the default.
                        value = descriptor.CanConvertFrom(typeof(string)) ? (T)descriptor.ConvertFrom(null, CultureInfo.InvariantCulture, setting) : objDefault;
                    }
                }
                catch { /* do nothing, we will return default value */ }
            }

            return value;
        }

        /// <summary>
        /// Set a value in the settings store
        /// </summary>
        /// <param name="settingStorage">Store to update the value</param>
        /// <param name="strType">Type of setting value</param>
        /// <param name="strPath">Path of the store setting</param>
        /// <param name="tValue">Value of the store setting</param>
        /// <returns>{true} if successfully set the value, {false} if unable to set the value</returns>
        public static bool SetValue<T>(this ISettingStorage settingStorage, string strType, string strPath, T tValue)
        {
            // Written in invariant culture, so 1.5 is stored as "1.5". A null value becomes empty
            // text, which GetValue reads back as the default.
            return settingStorage.UpdateSetting(strType, strPath, Convert.ToString(tValue, CultureInfo.InvariantCulture));
        }
    }
}
