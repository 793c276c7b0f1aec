using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Shared
{
    /// <summary>
    /// Turns names into values of an enum through a table built once, ignoring case; a name
    /// that is empty or not a member gives the default value.
    /// </summary>
    public class EnumCache<TEnum> where TEnum : struct, Enum
    {
        private readonly TEnum _tDefault;
        private readonly Dictionary<string, TEnum> _dictNames = new Dictionary<string, TEnum>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Builds the table of the enum's names; tDefault answers unknown names.
        /// </summary>
        public EnumCache(TEnum tDefault)
        {
            _tDefault = tDefault;
            foreach (TEnum tValue in Enum.GetValues<TEnum>())
            {
                string strName = Enum.GetName(tValue);
                if (strName != null && !_dictNames.ContainsKey(strName))
                    _dictNames.Add(strName, tValue);
            }
        }

        /// <summary>
        /// The member with this name (surrounding spaces ignored), or the default.
        /// </summary>
        public TEnum Parse(string strName)
        {
            TEnum tValue;
            if (!string.IsNullOrEmpty(strName) && _dictNames.TryGetValue(strName.Trim(), out tValue))
                return tValue;
            return _tDefault;
        }
    }
}
