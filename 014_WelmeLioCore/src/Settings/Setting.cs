using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace WelmeLio.Core.Settings
{
    /// <summary>
    /// A node of the settings tree: typed values and child nodes by name. Values are addressed
    /// by '/'-separated paths from this node, e.g. "LinkCheck/NewPeriod" is the value NewPeriod
    /// of child LinkCheck; they are kept as invariant text, so the tree encodes to JSON as it is.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Setting
    {
        #region Fields
        private readonly object _objSync = new object();

        [JsonProperty("Values")]
        private Dictionary<string, string> _dictValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        [JsonProperty("Children")]
        private Dictionary<string, Setting> _dictChildren = new Dictionary<string, Setting>(StringComparer.OrdinalIgnoreCase);

        // The node holding this one and the name it is held under, set when the node is reached by
        // AddPath or GotoPath, so the node reads its own value there.
        private Setting _settingOwner;
        private string _strOwnName;
        #endregion

        #region Properties
        /// <summary>
        /// The value at the path as text (null when not set); setting it stores the value's
        /// invariant text, adding the nodes on the way.
        /// </summary>
        public object this[string strPath]
        {
            get { return GetValue<string>(strPath, null); }
            set { _Store(strPath, _ToText(value, value?.GetType())); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The node at the path, added with the nodes on the way when missing.
        /// </summary>
        public Setting AddPath(string strPath)
        {
            Setting setting = this;
            foreach (string strPart in (strPath ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Setting settingChild;
                lock (setting._objSync)
                {
                    if (!setting._dictChildren.TryGetValue(strPart, out settingChild))
                    {
                        settingChild = new Setting();
                        setting._dictChildren.Add(strPart, settingChild);
                    }
                }
                settingChild._settingOwner = setting;
                settingChild._strOwnName = strPart;
                setting = settingChild;
            }
            return setting;
        }

        /// <summary>
        /// The node at the path, or null when nothing is set there; a path ending at a value gives
        /// a node standing for that value.
        /// </summary>
        public Setting GotoPath(string strPath)
        {
            string strName;
            Setting setting = _Resolve(strPath, false, out strName);
            if (setting == null)
                return null;

            Setting settingChild;
            lock (setting._objSync)
            {
                if (!setting._dictChildren.TryGetValue(strName, out settingChild))
                {
                    if (!setting._dictValues.ContainsKey(strName))
                        return null;
                    settingChild = new Setting();
                }
            }
            settingChild._settingOwner = setting;
            settingChild._strOwnName = strName;
            return settingChild;
        }

        /// <summary>
        /// This node's own value converted to T, or tDefault when it is not set.
        /// </summary>
        public T GetValue<T>(T tDefault)
        {
            if (_settingOwner == null)
                return tDefault;
            return _settingOwner.GetValue<T>(_strOwnName, tDefault);
        }

        /// <summary>
        /// The value at the path converted to T, or T's default when it is not set.
        /// </summary>
        public T GetValue<T>(string strPath)
        {
            return GetValue<T>(strPath, default(T));
        }

        /// <summary>
        /// The value at the path converted to T, or tDefault when it is not set or does not
        /// convert.
        /// </summary>
        public T GetValue<T>(string strPath, T tDefault)
        {
            string strName;
            Setting setting = _Resolve(strPath, false, out strName);
            if (setting == null)
                return tDefault;

            string strValue;
            lock (setting._objSync)
            {
                if (!setting._dictValues.TryGetValue(strName, out strValue))
                    return tDefault;
            }

            try
            {
                if (typeof(T) == typeof(string))
                    return (T)(object)strValue;
                if (strValue == null)
                    return tDefault;
                Type typeValue = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (typeValue.IsEnum)
                    return (T)Enum.Parse(typeValue, strValue, true);
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(strValue);
            }
            catch (Exception)
            {
                // Text written by another version that no longer converts falls back to the default.
                return tDefault;
            }
        }

        /// <summary>
        /// Sets the value at the path, adding the nodes on the way.
        /// </summary>
        public void SetValue<T>(string strPath, T tValue)
        {
            _Store(strPath, _ToText(tValue, typeof(T)));
        }

        /// <summary>
        /// Sets the value at the path; actChanged runs when the stored text changed.
        /// </summary>
        public void SetValue<T>(string strPath, T tValue, Action actChanged)
        {
            if (_Store(strPath, _ToText(tValue, typeof(T))))
                actChanged?.Invoke();
        }
        #endregion

        #region Private
        /// <summary>
        /// The value's invariant text, converted as typeValue; null for null.
        /// </summary>
        private static string _ToText(object oValue, Type typeValue)
        {
            return oValue == null ? null
                : oValue as string ?? TypeDescriptor.GetConverter(typeValue).ConvertToInvariantString(oValue);
        }

        /// <summary>
        /// Stores the text at the path, adding the nodes on the way; true when the stored text changed.
        /// </summary>
        private bool _Store(string strPath, string strValue)
        {
            string strName;
            Setting setting = _Resolve(strPath, true, out strName);
            lock (setting._objSync)
            {
                string strOld;
                bool bChanged = !setting._dictValues.TryGetValue(strName, out strOld) || strOld != strValue;
                setting._dictValues[strName] = strValue;
                return bChanged;
            }
        }

        /// <summary>
        /// The node holding the path's last part, which is returned as the value name; null when
        /// a node is missing and bCreate is false.
        /// </summary>
        private Setting _Resolve(string strPath, bool bCreate, out string strName)
        {
            string[] astrParts = (strPath ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (astrParts.Length == 0)
                throw new ArgumentException("A setting path names a value", nameof(strPath));

            Setting setting = this;
            for (int intIndex = 0; intIndex < astrParts.Length - 1; intIndex++)
            {
                Setting settingChild;
                lock (setting._objSync)
                {
                    if (!setting._dictChildren.TryGetValue(astrParts[intIndex], out settingChild))
                    {
                        if (!bCreate)
                        {
                            strName = null;
                            return null;
                        }
                        settingChild = new Setting();
                        setting._dictChildren.Add(astrParts[intIndex], settingChild);
                    }
                }
                setting = settingChild;
            }
            strName = astrParts[astrParts.Length - 1];
            return setting;
        }
        #endregion
    }
}
