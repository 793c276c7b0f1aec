/*
 * Turns the two string dictionaries of a fetched page into a flat list of OnlineMeta records for
 * one link. Entries from MetaData come first and are classed as Link or Fact by their key; every
 * entry from LinkData follows and is classed as Link. Each record is stamped with local time as it
 * is built.
 */
using System;
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;

namespace Linker.Engine.Mapper
{
    public static class OnlineMetaMapper
    {
        public static List<OnlineMeta> ToOnlineMeta( ILinkID linkId, PageInfo pageInfo )
        {
            List<OnlineMeta> listResults = new List<OnlineMeta>();
            OnlineMeta meta;

            foreach ( KeyValuePair<string, string> kvp in pageInfo.MetaData )
            {
                // Keys are copied as given, so a key present in both MetaData and LinkData yields
                // two records.
                meta = new OnlineMeta( linkId )
                {
                    MetaID = kvp.Key,
                    Type = GetFactType( kvp.Key ),
                    Value = kvp.Value,
                    DateCreated = DateTime.Now
                };

                listResults.Add( meta );
            }

            foreach ( KeyValuePair<string, string> kvp in pageInfo.LinkData )
            {
                meta = new OnlineMeta( linkId )
                {
                    MetaID = kvp.Key,
                    Type = GetLinkType( kvp.Key ),
                    Value = kvp.Value,
                    DateCreated = DateTime.Now
                };

                listResults.Add( meta );
            }

            return listResults;
        }


        private static MetaType GetFactType( string knownTag )
        {
            // Matching is exact and case-sensitive, so "Image" falls through to Fact.
            switch ( knownTag )
            {
                case "image":
                case "url":
                case "identifier-url":
                    return MetaType.Link;
            }

            return MetaType.Fact;
        }


        /// <summary>
        /// The tag is ignored, so every LinkData key maps to Link.
        /// </summary>
        private static MetaType GetLinkType( string knownTag )
        {
            return MetaType.Link;
        }
    }
}
