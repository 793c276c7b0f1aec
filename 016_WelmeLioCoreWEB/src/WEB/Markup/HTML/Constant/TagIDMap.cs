using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Markup.HTML.Constant
{
    /// <summary>
    /// Maps tag names to their TagID
    /// </summary>
    public static class TagIDMap
    {
        private static readonly Dictionary<string, TagID> _dictTags = new Dictionary<string, TagID>(StringComparer.OrdinalIgnoreCase)
        {
            { "a", TagID.TagA },
            { "dl", TagID.TagDL },
            { "dt", TagID.TagDT },
            { "dd", TagID.TagDD },
            { "h3", TagID.TagH3 },
            { "html", TagID.HTML },
            { "head", TagID.HEAD },
            { "body", TagID.BODY },
            { "meta", TagID.META },
            { "link", TagID.LINK },
            { "title", TagID.TITLE },
            { "base", TagID.BASE }
        };

        /// <summary>
        /// The TagID of a tag name, Undefined for a tag not listed
        /// </summary>
        public static TagID FromName(string strName)
        {
            TagID tagID;
            return strName != null && _dictTags.TryGetValue(strName, out tagID) ? tagID : TagID.Undefined;
        }
    }
}
