/*
 * Reads and replaces the tag IDs of a link, and finds or creates tags by name, caching the tags it
 * finds. The link tag storage and the name cache are set up together on first use, so any member
 * may be called first.
 */
namespace Linker.Engine.Exchange.Import.Common
{    
    using System;
    using System.Collections.Generic;
    using Linker.Engine.Shared;
    using Linker.Storage.Contract.Interface.Common;
    using Linker.Storage.Contract.Interface.Storage;
    using Linker.Storage.Contract.Interface.Storage.Location;
    using Linker.Storage.Contract.Model;
    
    public class TagWriter
    {
        private readonly IWebLynxStorage _linkerStorage;
        private ITagLinkStorage _tagLinkStorage;
        /// <summary>
        /// Cache from tag name to tag, keyed case-sensitively; null values are cached too.
        /// </summary>
        private Dictionary<string, Tag> _dictTagsLoaded;

        public TagWriter(IWebLynxStorage linkerStorage)
        {
            _linkerStorage = linkerStorage;
        }

        public HashSet<Guid> GetLinkTags(ILinkIDEquate linkId)
        {
            IEnumerable<Guid> linkIDTags = TagLinkStorage.FetchTagIDs(linkId.PageID);

            return new HashSet<Guid>(linkIDTags);
        }

        /// <summary>
        /// Passes the set and true to UpdateTags and returns the count the storage reports.
        /// </summary>
        public int UpdateLinkTags(ILinkIDEquate linkId, HashSet<Guid> setTags)
        {
            return TagLinkStorage.UpdateTags(linkId.PageID, setTags, true);
        }

        private ITagLinkStorage TagLinkStorage
        {
            get
            {
                CheckTagResources();
                return _tagLinkStorage;
            }
        }

        /// <summary>
        /// A cache hit is returned directly, unless the cached tag is null and bCreate is set; a
        /// miss asks TagStorage. With bCreate, a missing tag is created with a random display color
        /// and stored. Without bCreate, null is cached and returned, so later calls without bCreate
        /// skip the lookup.
        /// </summary>
        public Tag GetTag(string strName, bool bCreate)
        {
            Tag tag = null;
            CheckTagResources();

            if (!_dictTagsLoaded.TryGetValue( strName, out tag) || 
                (bCreate && null == tag))
            {
                tag = _linkerStorage.TagStorage.FindItem(strName);
                if (bCreate && null == tag)
                {
                    tag = Tag.Create(strName, DisplayColorCollection.Instance.GetRandomColor());
                    _linkerStorage.TagStorage.AddItem(tag);
                }
                    
                // Force re-cache
                _dictTagsLoaded[strName] = tag;
            }

            return tag;
        }

        private void CheckTagResources()
        {
            if (null == _tagLinkStorage)
            {
                _tagLinkStorage = _linkerStorage.LinkTagStorage;
                _dictTagsLoaded = new Dictionary<string, Tag>();
            }
        }

    }
}
