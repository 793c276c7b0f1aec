namespace WelmeLio.Core.REST.Client.Utility
{
    /// <summary>
    /// Contains useful constants.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The main content type we use for serialisation.
        /// </summary>
        public const string ApplicationJsonMedia = "application/json";
    }
}
