using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>
    /// Named values of a tag, a shortcut file or a clipboard header. Names ignore letter case and a
    /// missing name reads as an empty string.
    /// </summary>
    public class ParameterBag : IEnumerable<KeyValuePair<string, string>>
    {
        #region Fields

        private readonly Dictionary<string, string> _dictValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Properties

        /// <summary>
        /// The value of a name; an empty string when the name is absent
        /// </summary>
        public string this[string strName]
        {
            get
            {
                string strValue;
                return strName != null && _dictValues.TryGetValue(strName, out strValue) ? strValue ?? string.Empty : string.Empty;
            }
            set
            {
                _dictValues[strName] = value;
            }
        }

        /// <summary>
        /// The number of names held
        /// </summary>
        public int Count
        {
            get { return _dictValues.Count; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when the name is present
        /// </summary>
        public bool Contains(string strName)
        {
            return strName != null && _dictValues.ContainsKey(strName);
        }

        /// <summary>
        /// The value of a name; the given default when the name is absent
        /// </summary>
        public string GetValue(string strName, string strDefault)
        {
            string strValue;
            return strName != null && _dictValues.TryGetValue(strName, out strValue) ? strValue : strDefault;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _dictValues.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
