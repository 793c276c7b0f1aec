namespace Linker.WPFGUI.Interfaces.Settings
{
    /// <summary>
    /// Link to the current document that is open.
    /// </summary>
    public interface ISettingsContainer
    {
        #region - Object management

        /// <summary>
        /// Settings associated with the current document that is open.
        /// If not document is open then this will be null.
        /// </summary>
        IOptionCache DocumentSettings { get; }

        /// <summary>
        /// Settings associated with the application.
        /// Settings here are stored locally in the same directory as the application.
        /// </summary>
        IOptionCache ApplicationSettings { get; }

        /// <summary>
        /// Settings that belong to the executing user profile.
        /// Settings here are stored in the user profile directory.
        /// </summary>
        IOptionCache UserSettings { get; }

        #endregion
    }
}
