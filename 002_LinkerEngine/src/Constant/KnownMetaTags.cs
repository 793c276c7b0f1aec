/*
 * Plain metadata key names, grouped as basic, location, map and aggregation keys. Many equal a
 * PageHeadTags value with its og: or article: prefix taken off, e.g. og:site_name and site_name.
 */
namespace Linker.Engine.Constant
{
    public class KnownMetaTags
    {
        // Basic Meta Tags
        public const string Meta_Author = "author";
        public const string Meta_Owner = "owner";
        public const string Meta_Copyright = "copyright";
        public const string Meta_Designer = "designer";
        public const string Meta_Abstract = "abstract";
        public const string Meta_Section = "section";
        public const string Meta_Tags = "tags";
        public const string Meta_Category = "category";
        public const string Meta_Classification = "classification";
        /// <summary>
        /// Description and title also exist with an og: prefix in PageHeadTags.
        /// </summary>
        public const string Meta_Description = "description";
        public const string Meta_Keywords = "keywords";
        public const string Meta_Rating = "rating";
        public const string Meta_Subject = "subject";
        public const string Meta_Summary = "summary";
        public const string Meta_Title = "title";
        public const string Meta_Topic = "topic";
        public const string Meta_Type = "type";
        public const string Meta_Url = "url";
        public const string Meta_Site_Name = "site_name";

        // Location
        public const string Meta_Street_Address = "street-address";
        /// <summary>
        /// Spelling follows those head values, so street-address, postal-code and country-name use
        /// hyphens while phone_number and fax_number use underscores.
        /// </summary>
        public const string Meta_Postal_Code = "postal-code";
        public const string Meta_Region = "region";
        public const string Meta_Country_Name = "country-name";
        public const string Meta_Email = "email";
        public const string Meta_Phone_Number = "phone_number";
        public const string Meta_Fax_Number = "fax_number";
        public const string Meta_Language = "language";
        public const string Meta_Locality = "locality";

        // Map
        public const string Meta_Latitude = "latitude";
        /// <summary>
        /// Match og:latitude and og:longitude without the prefix.
        /// </summary>
        public const string Meta_Longitude = "longitude";

        // Aggregation
        public const string Meta_Coverage = "coverage";
        /// <summary>
        /// These mirror meta names of the same spelling in PageHeadTags, such as revisit-after and
        /// identifier-url, while image matches og:image.
        /// </summary>
        public const string Meta_Directory = "directory";
        public const string Meta_Distribution = "distribution";
        public const string Meta_Identifier_URL = "identifier-url";
        public const string Meta_Image = "image";
        public const string Meta_Revised = "revised";
        public const string Meta_Revisit_After = "revisit-after";

        /// <summary>
        /// The three time keys match article:published_time, article:modified_time and
        /// article:expiration_time without the prefix.
        /// </summary>
        public const string Meta_PublishedTime = "published_time";
        public const string Meta_ModifiedTime = "modified_time";
        public const string Meta_ExpirationTime = "expiration_time";
    }
}
