using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Model
{
    /// <summary>
    /// A link found in a page: its resolved address and the texts it was shown with
    /// </summary>
    public class Link
    {
        #region Fields

        private readonly string _strFullURL;
        private readonly List<string> _lstNames = new List<string>();

        #endregion

        #region Constructors

        public Link(string strFullURL)
        {
            _strFullURL = strFullURL;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The absolute address, fragment included
        /// </summary>
        public string FullURL
        {
            get { return _strFullURL; }
        }

        /// <summary>
        /// The absolute address without its fragment (#...)
        /// </summary>
        public string PageURL
        {
            get
            {
                int iHash = _strFullURL.IndexOf('#');
                return iHash < 0 ? _strFullURL : _strFullURL.Substring(0, iHash);
            }
        }

        /// <summary>
        /// The first text the link was shown with, empty when it had none
        /// </summary>
        public string Name
        {
            get { return _lstNames.Count > 0 ? _lstNames[0] : string.Empty; }
        }

        public bool HaveNames
        {
            get { return _lstNames.Count > 0; }
        }

        #endregion

        #region Methods

        internal void AddName(string strName)
        {
            if (!string.IsNullOrEmpty(strName) && !_lstNames.Contains(strName))
            {
                _lstNames.Add(strName);
            }
        }

        #endregion
    }
}
