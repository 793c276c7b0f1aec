/*
 * Caches option values by path in memory over an abstract backing store. A read calls FetchValue
 * once per path and keeps the result. A write stays in the cache and bumps a change counter. Save
 * pushes every cached entry, including entries that were only read, to StoreValue and resets the
 * counter. Subclasses supply only those two store calls.
 */
using System;
using System.Collections.Generic;
using Linker.WPFGUI.Interfaces.Settings;

namespace Linker.WPFGUI.WindowViewModel.Options.Common
{
    public abstract class OptionCache : IOptionCache
    {
        /// <summary>
        /// Keys compare case-insensitively, so "Browser/MaxOpen" and "browser/maxopen" share one
        /// entry.
        /// </summary>
        private readonly Dictionary<string, object>         _dictionaryCache = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Counts the SetValue calls that changed a value since the last Save or Clear, not
        /// distinct keys: setting one path to 1 and then to 2 gives 2.
        /// </summary>
        private int                                         _intChangeCount;

        protected abstract T FetchValue<T>(string strPath, T objDefault);
        protected abstract bool StoreValue<T>(string strPath, T objValue);

        public int ChangeCount => _intChangeCount;

        public T GetValue<T>(string strPath, T objDefault)
        {
            object objValue;
            // A cached entry of another type is ignored and replaced by a fresh fetch.
            if (_dictionaryCache.TryGetValue(strPath, out objValue) && objValue is T)
            {
                return (T)objValue;
            }

            objValue = FetchValue(strPath, objDefault);
            if (objValue is T)
            {
                _dictionaryCache[strPath] = objValue;
                return (T)objValue;
            }

            _dictionaryCache[strPath] = objDefault;
            return objDefault;
        }

        public bool SetValue<T>(string strPath, T tValue)
        {
            object objValue;
            if (_dictionaryCache.TryGetValue(strPath, out objValue) && Equals(objValue, tValue))
            {
                return false;
            }

            _dictionaryCache[strPath] = tValue;
            _intChangeCount++;
            return true;
        }

        public void Save()
        {
            foreach (var keyValue in _dictionaryCache)
            {
                StoreValue(keyValue.Key, keyValue.Value);
            }

            _intChangeCount = 0;
        }

        public void Clear()
        {
            _dictionaryCache.Clear();
            _intChangeCount = 0;
        }
    }
}
