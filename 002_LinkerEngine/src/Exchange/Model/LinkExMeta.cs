/*
 * Stores optional typed metadata for a link in a dictionary from MetaID to a boxed value. The
 * dictionary is created only when the first value is set, so an empty instance holds no storage.
 * Reads are type-checked and fall back to a caller default, writes overwrite, and AddRange merges
 * another instance into this one. The binary form is a count followed by each ID as an int and its
 * value in a type fixed by the ID: a string for descriptions, note and content, an int for
 * ratings, and DateTime ticks for the expiry and last-click times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Linker.Engine.Helper;

namespace Linker.Engine.Exchange.Model
{
    [Serializable]
    public class LinkExMeta
        : IEnumerable<MetaID>
    {
        private Dictionary<MetaID, object> _dictData;
        

        internal LinkExMeta()
        {
        }

        internal LinkExMeta(LinkExMeta linkMetaCopy)
        {
            // Values are copied by reference into a fresh dictionary. An empty source leaves this
            // instance without storage.
            if (linkMetaCopy.Count > 0)
            {
                _dictData = new Dictionary<MetaID, object>();

                foreach (KeyValuePair<MetaID, object> kvpEntry in linkMetaCopy._dictData)
                    _dictData[kvpEntry.Key] = kvpEntry.Value;                
            }
        }

        public LinkExMeta(BinaryReader binaryReader)
        {
            // The count includes entries that are later dropped, so a reloaded instance can hold
            // fewer values than it was written with.
            int cEntries = binaryReader.ReadInt32();

            if (cEntries > 0)
            {
                _dictData = new Dictionary<MetaID, object>();

                for (; cEntries > 0; cEntries--)
                {
                    MetaID metaID = (MetaID)binaryReader.ReadInt32();
                    object objData = null;

                    switch (metaID)
                    {
                        case MetaID.SiteDescription:
                        case MetaID.PageDescription:
                        case MetaID.PageNote:
                        case MetaID.PageContent:
                            objData = binaryReader.ReadString();
                            break;

                        case MetaID.SiteRating:
                        case MetaID.PageRating:
                            objData = binaryReader.ReadInt32();
                            break;

                        case MetaID.PageExpires:
                        case MetaID.PageLastClick:
                            long ticks = binaryReader.ReadInt64();
                            // Zero ticks stand for no time, so that entry is not stored.
                            if (ticks != 0)
                                objData = new DateTime(ticks);
                            break;

                        default:
                            // An ID without a known value type cannot be read back, so loading
                            // stops with an exception.
                            throw new FileLoadException("Unhandled serialization type");
                    }

                    if (objData != null)
                        _dictData[metaID] = objData;
                }
            }
        }

        public void WriteBinary(BinaryWriter binaryWriter)
        {
            int cEntries = Count;
            binaryWriter.Write(cEntries);

            if (cEntries > 0)
            {
                foreach (KeyValuePair<MetaID, object> kvpEntry in _dictData)
                {
                    binaryWriter.Write((int)kvpEntry.Key);

                    switch (kvpEntry.Key)
                    {
                        case MetaID.SiteDescription:
                        case MetaID.PageDescription:
                        case MetaID.PageNote:
                        case MetaID.PageContent:
                            // The cast requires SetValue to have stored a string here, an int for
                            // the ratings below, and a DateTime for the times. Any other type
                            // makes the cast throw InvalidCastException.
                            binaryWriter.Write((string)kvpEntry.Value);
                            break;

                        case MetaID.SiteRating:
                        case MetaID.PageRating:
                            binaryWriter.Write((int)kvpEntry.Value);
                            break;

                        case MetaID.PageExpires:
                        case MetaID.PageLastClick:
                            DateTime? timeVal = (DateTime?) kvpEntry.Value;
                            // A null time is written as zero, which the reader treats as no value.
                            binaryWriter.Write(timeVal?.Ticks ?? 0);
                            break;

                        default:
                            throw new FileLoadException("Unhandled serialization type");
                    }                    
                }
            }
        }

        public IEnumerator<MetaID> GetEnumerator()
        {
            return _dictData == null ? Enumerable.Empty<MetaID>().GetEnumerator() : _dictData.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _dictData == null ? Enumerable.Empty<MetaID>().GetEnumerator() : _dictData.Keys.GetEnumerator();
        }

        public int Count => _dictData?.Count ?? 0;

        public T GetValue<T>(MetaID valueID, T tDefault)
        {
            if (_dictData == null)
                return tDefault;

            object objValue = null;
            _dictData.TryGetValue(valueID, out objValue);

            // A missing ID and a value of another type both give the default. For example, after
            // SetValue(MetaID.PageRating, 5), GetValue(MetaID.PageRating, 0) returns 5, while
            // GetValue(MetaID.PageRating, "none") returns "none".
            return (objValue is T ? (T)objValue : tDefault);            
        }

        public T GetValue<T>(MetaID valueID, Func<T> funcDefault)
        {
            if (_dictData == null)
                return funcDefault();

            object objValue = null;
            _dictData.TryGetValue(valueID, out objValue);

            // The factory runs only when the stored value is missing or of another type.
            return (objValue is T ? (T)objValue : funcDefault());
        }

        public void SetValue<T>(MetaID valueID, T tTag)
        {
            CheckStorage();
            // Any existing value for the ID is replaced.
            _dictData[valueID] = tTag;
        }

        public bool HasValue<T>(MetaID valueID)
        {
            if (_dictData == null)
                return false;

            object objValue = null;
            _dictData.TryGetValue(valueID, out objValue);

            // True only when a value exists and is of type T, so a stored int reports false for
            // HasValue<string>.
            return (objValue is T);
        }

        public void AddRange(LinkExMeta linkMeta)
        {
            if (linkMeta._dictData == null)
                return;

            // Merging an instance into itself is skipped. Any other source overwrites IDs this
            // instance already holds.
            if (this == linkMeta)
                return;

            CheckStorage();
            foreach (KeyValuePair<MetaID, object> kvpEntry in linkMeta._dictData)
                _dictData[kvpEntry.Key] = kvpEntry.Value;
        }

        private void CheckStorage()
        {
            if (_dictData != null)
                return;

            _dictData = new Dictionary<MetaID, object>();
        }        
    }
}
