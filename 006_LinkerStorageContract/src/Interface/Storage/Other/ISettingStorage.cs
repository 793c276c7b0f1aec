using System.Collections.Generic;

namespace Linker.Storage.Contract.Interface.Storage.Other
{
    /// <summary>
    /// Default to tag option
    /// </summary>
    /// <remarks>May or may not be empty meaning no default</remarks>
    public interface ISettingStorage
    {
        /// <summary> for store write of favorite data </summary>
        string FetchSetting(string strType, string strName);
        /// <summary> For client available to refresh settings </summary>
        Dictionary<string, string> FetchAllSettings(string strType);
        /// <summary> Write or remove setting </summary>
        bool UpdateSetting(string strType, string strName, string strValue);
        /// <summary> Delete setting </summary>
        void DeleteSetting(string strType, string strName);
        /// <summary> Update settings in a batch </summary>
        int UpdateAllSettings(string strType, Dictionary<string, string> dictionarySettings);
    }
}
