using System;
using Linker.Storage.Contract.Model;

namespace Linker.Storage.Contract.Interface.Storage.Relation
{
    /// <summary>
    /// Stores Online Icon (Favicons)
    /// </summary>
    public interface IIconStorage
    {
        // Called by in/out sync too

        /// <summary> For images downloader to see what images actually need to be downloaded </summary>
        OnlineIcon FetchIcon(string iconPath);

        // Called by auto filer (strings) and image downloader (byte arrays)

        /// <summary> Update icon status </summary>
        void UpdateIcon(OnlineIcon pageIcon);

        /// <summary> Updates and adds links if needed </summary>
        void UpdateIcon(string iconPath, Byte[] abIcon);

        /// <summary> Delete icon </summary>
        void DeleteIcon(string iconPath);
    }
}
