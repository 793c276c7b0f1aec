using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Linker.Engine.Helper;
using WelmeLio.Core.WEB.Common;

namespace Linker.Engine.Exchange.Model
{
    public class LinkExCollection
        : IEnumerable<LinkEx>
    {
        private readonly Dictionary<string, LinkEx> _dictLinks = new Dictionary<string, LinkEx>(StringComparer.OrdinalIgnoreCase);

        private Action<LinkExCollection> _actionAdd;

        public LinkExCollection()
        {
            
        }

        public LinkExCollection(BinaryReader binaryReader)
        {
            // Two records whose URLs differ only in case make Dictionary.Add throw during loading.
            for (int cRead = binaryReader.ReadInt32(); cRead > 0; cRead--)
            {
                LinkEx linkEx = new LinkEx(binaryReader);
                _dictLinks.Add(linkEx.PageURL, linkEx);
            }
        }

        public void WriteBinary(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(_dictLinks.Count);

            foreach (KeyValuePair<string, LinkEx> kvpEntry in _dictLinks)
            {
                kvpEntry.Value.WriteBinary(binaryWriter);
            }
        }

        public int Count => _dictLinks.Count;

        public Action<LinkExCollection> ActionAdd
        {
            get => _actionAdd; 
            set => _actionAdd = value;
        }

        /// <summary>
        /// Reading an unknown URL through the indexer creates and stores an entry and fires the
        /// ActionAdd callback.
        /// </summary>
        public LinkEx this[string strURL] => Add(strURL);

        public IEnumerator<LinkEx> GetEnumerator()
        {
            return _dictLinks.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictLinks.Values.GetEnumerator();
        }

        public byte[] ToBinary()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
            {
                WriteBinary(binaryWriter);
                return memoryStream.ToArray();
            }
        }

        public static LinkExCollection FromBinary(byte[] abSource)
        {
            using (MemoryStream memoryStream = new MemoryStream(abSource))
            using (BinaryReader binaryReader = new BinaryReader(memoryStream))
            {
                return new LinkExCollection(binaryReader);
            } 
        }

        public LinkEx Add(string strPageURL)
        {
            if (_dictLinks.TryGetValue(strPageURL, out LinkEx existingLink))
                return existingLink;

            existingLink = new LinkEx(strPageURL);
            _dictLinks.Add(strPageURL, existingLink);
            AfterUpdate();

            return existingLink;
        }

        public LinkEx Add(string strPageURL, out bool bNew)
        {
            // bNew stays false when the URL, ignoring case, is already present.
            bNew = false;
            if (_dictLinks.TryGetValue(strPageURL, out LinkEx existingLink))
                return existingLink;

            existingLink = new LinkEx(strPageURL);
            _dictLinks.Add(strPageURL, existingLink);
            bNew = true;
            AfterUpdate();

            return existingLink;
        }

        public void Add(LinkExCollection linkCollection)
        {
            foreach (LinkEx linkEx in linkCollection)
            {
                // Links are stored as the same instances, not copies. A URL already present makes
                // Dictionary.Add throw ArgumentException, and links added before it stay. The
                // callback fires once per added link.
                _dictLinks.Add(linkEx.PageURL, linkEx);
                AfterUpdate();
            }
        }

        public void Clear()
        {
            // Clearing does not fire ActionAdd.
            _dictLinks.Clear();
        }

        private void AfterUpdate()
        {
            // The callback receives the whole collection, not the added link.
            _actionAdd?.Invoke(this);
        }
    }
}
