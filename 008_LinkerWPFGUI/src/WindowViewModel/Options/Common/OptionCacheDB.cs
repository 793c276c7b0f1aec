/*
 * Backs an option cache with the document's setting storage, passing every read and write through
 * SettingStoreHelper under one upper-cased type key.
 */
using Linker.Engine.Helper;
using Linker.Storage.Contract.Interface.Storage.Other;

namespace Linker.WPFGUI.WindowViewModel.Options.Common
{
    public class OptionCacheDB : OptionCache
    {
        private readonly ISettingStorage                    _settingStorage;
        private readonly string                             _strType;

        public OptionCacheDB(ISettingStorage settingStorage, string strType)
        {
            _settingStorage = settingStorage;
            // Upper-cased once here so callers may pass the type in any case; a null type throws.
            _strType = strType.ToUpper();
        }

        protected override T FetchValue<T>(string strPath, T objDefault)
        {
            return SettingStoreHelper.GetValue(_settingStorage, _strType, strPath, objDefault);
        }

        protected override bool StoreValue<T>(string strPath, T objValue)
        {
            return SettingStoreHelper.SetValue(_settingStorage, _strType, strPath, objValue);
        }
    }
}
