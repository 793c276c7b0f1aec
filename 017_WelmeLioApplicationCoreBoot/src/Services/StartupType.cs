namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// How the application is started
    /// </summary>
    public enum StartupType
    {
        /// <summary>
        /// From the command line, with no windows
        /// </summary>
        Cli,

        /// <summary>
        /// As a desktop program with windows that manages the user's files
        /// </summary>
        Manage
    }
}
