using System.Collections.Generic;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;

namespace WelmeLio.Core.WEB.Markup.HTML.Elements
{
    /// <summary>
    /// An opening tag with its attributes (values as written, entities not decoded)
    /// </summary>
    public class HTMLElementOpen
    {
        #region Fields

        private readonly string _strName;
        private readonly TagID _tagID;
        private readonly ParameterBag _bagParameters;
        private Dictionary<string, int> _dictMeta;

        #endregion

        #region Constructors

        public HTMLElementOpen(string strName)
            : this(strName, new ParameterBag())
        {
        }

        public HTMLElementOpen(string strName, ParameterBag bagParameters)
        {
            _strName = strName.ToLowerInvariant();
            _tagID = TagIDMap.FromName(_strName);
            _bagParameters = bagParameters;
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

        public ParameterBag ParsedParameters
        {
            get { return _bagParameters; }
        }

        /// <summary>
        /// Figures that analysing processors attach to the element (text size, tag counts ...)
        /// </summary>
        public Dictionary<string, int> Meta
        {
            get { return _dictMeta ?? (_dictMeta = new Dictionary<string, int>()); }
        }

        #endregion
    }
}
