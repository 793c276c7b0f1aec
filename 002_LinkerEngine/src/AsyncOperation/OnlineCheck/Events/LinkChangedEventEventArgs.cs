namespace Linker.Engine.AsyncOperation.OnlineCheck.Events
{
	/// <summary>
	/// Event data for link changed events.
	/// </summary>
	public class LinkChangedEventEventArgs
	{
        /// <summary>
        /// Set once in the constructor; the args are read-only.
        /// </summary>
        private readonly string _strLinkURL;
        
		/// <summary>
		/// Initialises a new instance of the LinkChangedEventEventArgs class
		/// </summary>
		/// <param name="strLinkURL">URL of the changed link</param>
		public LinkChangedEventEventArgs(string strLinkURL)
		{
            _strLinkURL = strLinkURL;
        }

		/// <summary>
		/// Gets the URL of the changed link
		/// </summary>
		public string LinkURL
		{
			get { return _strLinkURL; }
		}
	}
}
