/*
 * Holds a closing tag's name in lower case together with its TagID, so processors can compare
 * names or IDs without regard to the case written in the source.
 */
using WelmeLio.Core.WEB.Markup.HTML.Constant;

namespace WelmeLio.Core.WEB.Markup.HTML.Elements
{
    /// <summary>
    /// A closing tag
    /// </summary>
    public class HTMLElementClose
    {
        #region Fields

        private readonly string _strName;
        private readonly TagID _tagID;

        #endregion

        #region Constructors

        public HTMLElementClose(string strName)
        {
            // A null name throws here.
            _strName = strName.ToLowerInvariant();
            _tagID = TagIDMap.FromName(_strName);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The lower-case tag name
        /// </summary>
        public string Name
        {
            get { return _strName; }
        }

        public TagID NameID
        {
            get { return _tagID; }
        }

        #endregion
    }
}
