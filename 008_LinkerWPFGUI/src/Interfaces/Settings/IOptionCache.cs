namespace Linker.WPFGUI.Interfaces.Settings
{
    /// <summary>
    /// A generic options caching system, for quick balanced access for getting and setting options.
    /// </summary>
    public interface IOptionCache
    {
        #region - Current status

        /// <summary>
        /// Determines how many changes has been made to the settings since its last save. 
        /// Can be used to determine if we need to save the settings or not.
        /// </summary>
        int ChangeCount { get; }

        #endregion

        #region - Convenient access

        /// <summary>
        /// Retrieves an option from the settings using a string path.
        /// </summary>
        /// <param name="strPath">Config path, eg: "Tools/Filter/SearchMode"</param>
        /// <param name="objDefault">The default value to use, and set in, the cache, if not found in the settings.</param>
        T GetValue<T>(string strPath, T objDefault);
        /// <summary>
        /// Stores a value under the same path form that GetValue reads, and reports the outcome as
        /// a bool.
        /// </summary>
        bool SetValue<T>(string strPath, T tValue);

        #endregion

        #region - Saving

        /// <summary>
        /// Saves all settings in this settings cache.
        /// </summary>
        void Save();

        #endregion

        #region - Clearing

        /// <summary>
        /// Empties the cache.
        /// </summary>
        void Clear();

        #endregion

    }
}
