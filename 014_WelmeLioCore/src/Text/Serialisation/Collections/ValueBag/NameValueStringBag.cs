using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Collections.ValueBag
{
    /// <summary>
    /// Text values by name, names compared without case, enumerated in the order first set.
    /// </summary>
    public class NameValueStringBag : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _dictValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> _lstOrder = new List<string>();

        /// <summary>
        /// The value of a name, null when the name is not held; setting adds or replaces it.
        /// </summary>
        public string this[string strName]
        {
            get { return GetValue(strName); }
            set
            {
                if (!_dictValues.ContainsKey(strName))
                    _lstOrder.Add(strName);
                _dictValues[strName] = value;
            }
        }

        /// <summary>
        /// The value of a name, or null when it is not held.
        /// </summary>
        public string GetValue(string strName)
        {
            string strValue;
            return strName != null && _dictValues.TryGetValue(strName, out strValue) ? strValue : null;
        }

        /// <summary>
        /// True when the name is held.
        /// </summary>
        public bool Contains(string strName)
        {
            return strName != null && _dictValues.ContainsKey(strName);
        }

        /// <summary>
        /// Drops a name; false when it was not held.
        /// </summary>
        public bool Remove(string strName)
        {
            if (strName == null || !_dictValues.Remove(strName))
                return false;
            _lstOrder.RemoveAt(_lstOrder.FindIndex(s => string.Equals(s, strName, StringComparison.OrdinalIgnoreCase)));
            return true;
        }

        /// <summary>
        /// Enumerates the names and values in the order first set.
        /// </summary>
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            foreach (string strName in _lstOrder.ToArray())
                yield return new KeyValuePair<string, string>(strName, _dictValues[strName]);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
