using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Model
{
    /// <summary>
    /// The links of a page in the order first found; a link found again is not repeated
    /// </summary>
    public class LinkCollection : IEnumerable<Link>
    {
        #region Fields

        private readonly List<Link> _lstLinks = new List<Link>();
        private readonly Dictionary<string, Link> _dictLinks = new Dictionary<string, Link>();

        #endregion

        #region Properties

        public int Count
        {
            get { return _lstLinks.Count; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The link for an address, added when new
        /// </summary>
        internal Link Add(string strFullURL)
        {
            Link link;
            if (!_dictLinks.TryGetValue(strFullURL, out link))
            {
                link = new Link(strFullURL);
                _dictLinks.Add(strFullURL, link);
                _lstLinks.Add(link);
            }
            return link;
        }

        public IEnumerator<Link> GetEnumerator()
        {
            return _lstLinks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
