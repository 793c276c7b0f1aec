/*
 * Bundles the document, application and user option caches for one options session and adds up
 * their change counts. The constructor always creates the application and user caches. It creates
 * the document cache only when a document is given, and every member null-checks it.
 */
using Linker.Engine.Document;
using Linker.Storage.Contract;
using Linker.WPFGUI.Interfaces.Settings;
using Linker.WPFGUI.WindowViewModel.Options.Common;
using WelmeLio.Core.Settings;

namespace Linker.WPFGUI.WindowViewModel.Options.Params
{
    public class OptionsParams : ISettingsContainer
    {
        private readonly LinkerDocument                     _linkerDocument;
        private readonly IOptionCache                       _documentSettings;
        private readonly IOptionCache                       _applicationSettings;
        private readonly IOptionCache                       _userSettings;
        private int                                         _savedChangeCount;

        public OptionsParams(LinkerDocument linkerDocument, Setting applicationSettings, Setting userSettings)
        {
            _linkerDocument = linkerDocument;
            if (_linkerDocument != null)
            {
                // Document options live in the document's settings storage under the general
                // setting type.
                _documentSettings = new OptionCacheDB(_linkerDocument.LinkerStorage.SettingsStorage, Storage.Contract.Constant.SettingType.General);
            }
            _applicationSettings = new OptionCacheSetting(applicationSettings);
            _userSettings = new OptionCacheSetting(userSettings);
        }

        public LinkerDocument Document => _linkerDocument;

        public IOptionCache DocumentSettings => _documentSettings;

        public IOptionCache ApplicationSettings => _applicationSettings;

        public IOptionCache UserSettings => _userSettings;

        public bool HaveFileSettings => _documentSettings != null;

        public int ChangeCount => (_documentSettings?.ChangeCount ?? 0) + _applicationSettings.ChangeCount + _userSettings.ChangeCount;

        /// <summary>
        /// Keeps counting across saves in this session: two user changes and one application
        /// change, then Save, leave ChangeCount 0 and TotalChangeCount 3.
        /// </summary>
        public int TotalChangeCount => _savedChangeCount + ChangeCount;

        public void Save()
        {
            // Must run before the caches save, because each cache's Save resets its own count to
            // zero and the pending changes would be lost from the total.
            _savedChangeCount += ChangeCount;

            _documentSettings?.Save();
            _applicationSettings.Save();
            _userSettings.Save();
        }

        public void Clear()
        {
            // Drops cached values, including unsaved ones, but keeps the saved total.
            _documentSettings?.Clear();
            _applicationSettings.Clear();
            _userSettings.Clear();
        }
    }
}
