/*
 * Backs an option cache with a Setting tree, reading through its GetValue and writing through its
 * SetValue.
 */
using WelmeLio.Core.Settings;

namespace Linker.WPFGUI.WindowViewModel.Options.Common
{
    public class OptionCacheSetting : OptionCache
    {
        private readonly Setting                            _settingRoot;

        public OptionCacheSetting(Setting settingRoot)
        {
            _settingRoot = settingRoot;
        }

        protected override T FetchValue<T>(string strPath, T objDefault)
        {
            return _settingRoot.GetValue(strPath, objDefault);
        }

        protected override bool StoreValue<T>(string strPath, T objValue)
        {
            bool bRet = false;
            // StoreValue reports true only if this callback has run by the time SetValue returns;
            // otherwise it reports false.
            _settingRoot.SetValue(strPath, objValue, () => {
                bRet = true;
            });
            return bRet;
        }
    }
}
