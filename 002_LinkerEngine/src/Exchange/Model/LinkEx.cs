/*
 * Holds one exchanged link: its page URL, a cleaned name, folder and tag lists, and typed
 * metadata, with a binary form used by LinkExCollection. The lists and metadata are created on
 * first access through their properties, while the Has checks read the fields directly and so
 * never allocate. The copy constructor duplicates non-empty tags and metadata, and copies folders
 * only when asked.
 */
using System;
using System.IO;
using Linker.Engine.Helper;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.TreeNamed;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;

namespace Linker.Engine.Exchange.Model
{
    [Serializable]
    public class LinkEx
        : INamedItem
    {
        private readonly string _strPageURL;

        private string _strName;
        private LinkExLocations _lstFolders;
        private LinkExLocations _lstTags;

        private LinkExMeta _linkMeta;

        private Linker.Storage.Contract.Structure.LinkURL _linkUrl;

        public LinkEx(string strPageUrl)
        {
            _strPageURL = strPageUrl;
            Name = string.Empty;
        }

        public LinkEx(string strPageUrl, string strName)
        {
            _strPageURL = strPageUrl;
            Name = strName;
        }

        public LinkEx(Link linkCopy)
        {
            _strPageURL = linkCopy.PageURL;
            Name = linkCopy.Name;
        }

        /// <summary>
        /// Reading linkCopy.Folders, Tags or MetaData creates empty containers on the source when
        /// it had none. The name is copied raw, bypassing the cleaning in the Name setter.
        /// </summary>
        public LinkEx(LinkEx linkCopy, bool bIncludeFolders)
        {
            _strPageURL = linkCopy._strPageURL;
            _strName = linkCopy._strName;
            _lstFolders = !bIncludeFolders || linkCopy.Folders.Count == 0 ? null : new LinkExLocations(linkCopy._lstFolders);
            _lstTags = linkCopy.Tags.Count == 0 ? null : new LinkExLocations(linkCopy._lstTags);
            _linkMeta = linkCopy.MetaData.Count == 0 ? null : new LinkExMeta(linkCopy._linkMeta);
        }

        public LinkEx(BinaryReader binaryReader)
        {
            // Field order must match WriteBinary: URL, name, folders, tags, metadata. Names read
            // here skip CleanName.
            _strPageURL = binaryReader.ReadString();
            _strName = binaryReader.ReadString();

            _lstFolders = new LinkExLocations(binaryReader);
            _lstTags = new LinkExLocations(binaryReader);
            _linkMeta = new LinkExMeta(binaryReader);
        }

        public void WriteBinary(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(_strPageURL);
            binaryWriter.Write(_strName);

            // Going through the properties creates any missing container, so every section is
            // written even when nothing was set.
            Folders.WriteBinary(binaryWriter);
            Tags.WriteBinary(binaryWriter);
            MetaData.WriteBinary(binaryWriter);
        }

        public string PageURL
        {
            get{return _strPageURL;}
        }

        public string Name
        {
            get { return _strName; }
            // Assignments through Name, including those in the string and Link constructors, pass
            // through LinkExHelper.CleanName.
            set { _strName = LinkExHelper.CleanName(value); }
        }


        public Linker.Storage.Contract.Structure.LinkURL LinkUrl
        {
            // Built from the page URL on first use and cached. PageURL never changes, so the cache
            // stays valid.
            get { return _linkUrl ?? (_linkUrl = new Linker.Storage.Contract.Structure.LinkURL(_strPageURL)); }
        }

        public LinkExLocations Folders
        {
            get { return _lstFolders ?? (_lstFolders = new LinkExLocations()); }
        }

        public LinkExLocations Tags
        {
            get { return _lstTags ?? (_lstTags = new LinkExLocations()); }
        }

        public LinkExMeta MetaData
        {
            get { return _linkMeta ?? (_linkMeta = new LinkExMeta()); }
        }

        public bool HasName
        {
            get { return !string.IsNullOrWhiteSpace(_strName); }
        }

        public bool HasFolders
        {
            // The null-conditional comparison yields false when the list was never created.
            get { return _lstFolders?.Count > 0; }
        }

        public bool HasTags
        {
            get { return _lstTags?.Count > 0; }
        }

        public bool HasMeta
        {
            get { return _linkMeta?.Count > 0; }
        }
    }
}
