/*
 * Holds the string name/value claims read from a binary stream and exposes them read-only. The
 * constructor and WriteBinary use the same layout: an Int32 count, then that many key/value string
 * pairs. Data written by one therefore reads back through the other. Lookups either return the raw
 * string or convert it to a requested type, falling back to a caller default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using WelmeLio.Core.Identity.Client.Interface;

namespace WelmeLio.Core.Identity.Client.Common
{
    public class ClaimCollectionReadonly : IClaimCollectionReaonly
    {
        private readonly Dictionary<String, String> _dictValues;

        #region Constructor

        internal ClaimCollectionReadonly(BinaryReader binaryReader)
        {
            // A count of zero gives an empty collection; a negative count makes the Dictionary
            // constructor throw because the capacity is out of range.
            Int32 intCount = binaryReader.ReadInt32();

            _dictValues = new Dictionary<string, string>(intCount);

            for (; intCount > 0; intCount--)
            {
                // The key is read before its value, matching WriteBinary. A duplicate key in the
                // stream makes Add throw ArgumentException.
                _dictValues.Add(binaryReader.ReadString(), binaryReader.ReadString());
            }
        }

        #endregion

        internal void WriteBinary(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(_dictValues.Count);

            foreach (KeyValuePair<string,string> kvp in _dictValues)
            {
                binaryWriter.Write(kvp.Key);
                binaryWriter.Write(kvp.Value);
            }
        }

        #region IEnumerable<> Methods

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _dictValues.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictValues.GetEnumerator();
        }

        #endregion

        #region Access Methods

        /// <summary>
        /// A name that is not present yields null rather than throwing.
        /// </summary>
        public String this[String valueName] =>
            _dictValues.TryGetValue(valueName, out String value) ? value : null;

        /// <summary>
        /// Converts through the type's TypeDescriptor converter using the invariant culture, and
        /// swallows any conversion failure. For example, with stored "42",
        /// GetValue&lt;int&gt;("Age", -1) returns 42; with "abc" or no entry, it returns -1.
        /// </summary>
        public T GetValue<T>(String valueName, T tDefault = default(T))
        {
            if (_dictValues.TryGetValue(valueName, out String value))
            {
                try
                {
                    return (T) TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
                }
                catch { }
            }

            return tDefault;
        }

        public Boolean HaveValue(String valueName) =>
            _dictValues.ContainsKey(valueName);

        #endregion
    }
}
