using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using Linker.Storage.Persistence.Model.Table;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Contract.Interface.Storage.Other;

namespace Linker.Storage.Persistence.Storage.Other
{
    /// <summary>
    /// Setting store
    /// </summary>
    public class SettingStorage : ISettingStorage
    {
        /// <summary>
        /// Scope instance
        /// </summary>
        private readonly IScopeConnection _scopeConnection = null;
        /// <summary>
        /// CRUDOperator
        /// </summary>
        private readonly ICRUDOperator<SettingEntity> _crudOperator = null;

        /// <summary>
        /// buildr
        /// </summary>
        /// <param name="scopeConnection">Connection</param>
        internal SettingStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<SettingEntity>(_scopeConnection);
        }

        /// <summary>
        /// Get value by setting name
        /// </summary>
        /// <param name="strType">Setting type</param>
        /// <param name="strName">Setting name</param>
        /// <returns>Setting value</returns>
        public string FetchSetting(string strType, string strName)
        {
            string strResult = null;

            using (_scopeConnection.EnterLock())
            {
                // The pair of type and name identifies a setting; null is returned when none
                // matches.
                SettingEntity result = _crudOperator.FetchSingle(_scopeConnection, new { Type = strType, Name = strName});
                if (result != null)
                {
                    strResult = result.Value;
                }
            }

            return strResult;
        }

        /// <summary>
        /// Get all settings.
        /// </summary>
        /// <returns>Setting type/name/value list</returns>
        public Dictionary<string, string> FetchAllSettings(string strType)
        {
            // Names are compared ignoring case, so two stored names differing only in case
            // collapse into one entry and the last row read wins.
            Dictionary<string, string> dictionaryResult = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            using (_scopeConnection.EnterLock())
            {
                string strSQL = _crudOperator.SelectStatement;
                // Only live rows are read; soft-deleted settings are left out of the dictionary.
                strSQL += "WHERE Type = @type AND DateDeleted IS NULL";
                foreach (var settingEntity in _crudOperator.FetchWhere(_scopeConnection, strSQL, new { type = strType }))
                {
                    dictionaryResult[settingEntity.Name] = settingEntity.Value;
                }
            }

            return dictionaryResult;
        }
        
        /// <summary>
        /// Update setting value
        /// </summary>
        /// <param name="strType">Setting type</param>
        /// <param name="strName">Setting name</param>
        /// <param name="strValue">Setting value (if value is empty or null, the setting is deleted)</param>
        public bool UpdateSetting(string strType, string strName, string strValue)
        {
            bool bResult = false;

            using (_scopeConnection.EnterUpdate())
            {
                // An empty or null value deletes the setting and reports false, so false means
                // removed rather than failed.
                if (string.IsNullOrEmpty(strValue))
                {
                    _crudOperator.DeleteWhere(_scopeConnection, new { Type = strType, Name = strName });
                    return bResult;
                }

                // Creates the setting when the pair is missing, otherwise overwrites only its
                // value.
                _crudOperator.FetchUpdate(_scopeConnection
                                            , new { Type = strType, Name = strName }
                                            , () => OnlineMapper.CreateSetting(strType, strName)
                                            , (SettingEntity dto) => { dto.Value = strValue; }
                                            , true);
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Delete setting
        /// </summary>
        /// <param name="strType">setting type by id</param>
        /// <param name="strName">setting name to delete by id</param>
        public void DeleteSetting(string strType, string strName)
        {
            using (_scopeConnection.EnterUpdate())
            {
                _crudOperator.DeleteWhere(_scopeConnection, new { Type = strType, Name = strName });
            }
        }

        /// <summary>
        /// Update multiple settings of same type, overwriting as it goes
        /// </summary>
        /// <param name="strType">Setting type required</param>
        /// <param name="dictionarySettings">Setting name/values, empty blank values are deleted</param>
        /// <returns>Settings upserted</returns>
        public int UpdateAllSettings(string strType, Dictionary<string, string> dictionarySettings)
        {
            int iResults = 0;

            // The lock is held across the whole loop so the batch runs on one kept-alive
            // connection instead of reopening per setting.
            using (_scopeConnection.EnterLock())
            {
                foreach (var kvp in dictionarySettings)
                {
                    // Blank values delete the setting and are not counted in the result. For
                    // example, three entries with one blank give two upserts and one deletion,
                    // returning 2.
                    if (string.IsNullOrEmpty(kvp.Value))
                    {
                        _crudOperator.DeleteWhere(_scopeConnection, new { Type = strType, Name = kvp.Key });
                        continue;
                    }

                    _crudOperator.FetchUpdate(_scopeConnection
                                                , new { Type = strType, Name = kvp.Key }
                                                ,() => OnlineMapper.CreateSetting(strType, kvp.Key)
                                                , (SettingEntity dto) => { dto.Value = kvp.Value; }
                                                , true);
                    iResults++;
                }
            }

            return iResults;
        }
    }
}
