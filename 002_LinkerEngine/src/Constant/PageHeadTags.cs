/*
 * Lowercase string values for reading a page head: plain meta names, article: and og: property
 * names, and link rel values. KnownMetaTags holds many of the same names without their prefixes.
 */
namespace Linker.Engine.Constant
{
    public class PageHeadTags
    {
        // MetaName
        public const string Meta_Keywords = "keywords";
        public const string Meta_Description = "description";
        public const string Meta_Subject = "subject";
        public const string Meta_Copyright = "copyright";
        public const string Meta_Language = "language";
        public const string Meta_Revised = "revised";
        public const string Meta_Abstract = "abstract";
        public const string Meta_Topic = "topic";
        public const string Meta_Summary = "summary";
        public const string Meta_Classification = "classification";
        public const string Meta_Author = "author";
        public const string Meta_Designer = "designer";
        /// <summary>
        /// reply-to has no counterpart in KnownMetaTags.
        /// </summary>
        public const string Meta_Reply_To = "reply-to";
        public const string Meta_Owner = "owner";
        public const string Meta_Url = "url";
        public const string Meta_Identifier_URL = "identifier-url";
        public const string Meta_Directory = "directory";
        public const string Meta_Category = "category";
        public const string Meta_Coverage = "coverage";
        public const string Meta_Distribution = "distribution";
        public const string Meta_Rating = "rating";
        public const string Meta_Revisit_After = "revisit-after";

        // Meta Artical:
        public const string MetaArticle_PublishedTime = "article:published_time";
        /// <summary>
        /// The article: keys carry the prefix in the value, so a lookup uses the full property
        /// name, e.g. article:modified_time.
        /// </summary>
        public const string MetaArticle_ModifiedTime = "article:modified_time";
        public const string MetaArticle_ExpirationTime = "article:expiration_time";
        public const string MetaArticle_Author = "article:author";
        public const string MetaArticle_Section = "article:section";
        public const string MetaArticle_Tag = "article:tag";

        // Meta OpenGraph:
        public const string MetaOG_Title = "og:title";
        /// <summary>
        /// og: keys likewise include their prefix, e.g. og:site_name rather than site_name.
        /// </summary>
        public const string MetaOG_Type = "og:type";
        public const string MetaOG_Url = "og:url";
        public const string MetaOG_Image = "og:image";
        public const string MetaOG_Site_Name = "og:site_name";
        public const string MetaOG_Description = "og:description";
        public const string MetaOG_Email = "og:email";
        public const string MetaOG_Phone_Number = "og:phone_number";
        public const string MetaOG_Fax_Number = "og:fax_number";
        public const string MetaOG_Latitude = "og:latitude";
        public const string MetaOG_Longitude = "og:longitude";
        public const string MetaOG_Street_Address = "og:street-address";
        public const string MetaOG_Locality = "og:locality";
        public const string MetaOG_Region = "og:region";
        public const string MetaOG_Postal_Code = "og:postal-code";
        public const string MetaOG_Country_Name = "og:country-name";

        // Alt Link Keys:
        public const string Link_Alternate = "alternate";

        /// <summary>
        /// Icon, shortcut icon and fluid-icon are separate rel values; shortcut icon is one
        /// constant holding two space-separated words.
        /// </summary>
        public const string Link_Icon = "icon";
        public const string Link_Shortcut_Icon = "shortcut icon";
        public const string Link_Fluid_Icon = "fluid-icon";

        /// <summary>
        /// me is the rel value linking to another page that represents the same person or entity.
        /// </summary>
        public const string Link_Me = "me";

        /// <summary>
        /// shortlink gives a shorter URL for the page; the others here are plain navigation rels.
        /// </summary>
        public const string Link_ShortLink = "shortlink";
        public const string Link_Archives = "archives";
        public const string Link_Index = "index";
        public const string Link_Start = "start";

        public const string Link_Prev = "prev";
        public const string Link_Next = "next";
        public const string Link_Search = "search";

        // Pagaing Rel Links
        public const string Link_Self = "self";
        /// <summary>
        /// Paging rel values; previous here and prev above are separate constants, so both
        /// spellings have one.
        /// </summary>
        public const string Link_First = "first";
        public const string Link_Previous = "previous";
        public const string Link_Last = "last";

        /// <summary>
        /// canonical names the preferred URL of a page.
        /// </summary>
        public const string Link_Canonical = "canonical";

        /// <summary>
        /// pingback is the rel value for a page's pingback endpoint.
        /// </summary>
        public const string Link_PingBack = "pingback";
    }
}
