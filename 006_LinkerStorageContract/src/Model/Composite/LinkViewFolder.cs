/*
 * A folder entry shown on a LinkView. It has a fixed Guid ID and a Name that goes through
 * FolderHelper.CleanFolderPath on every assignment. Stored names therefore use single '/'
 * separators with no leading or trailing separators or spaces. NameComparer orders folders with
 * Home first, then by name ignoring case, then by ID.
 */
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Common;
using System;
using System.Collections.Generic;
namespace Linker.Storage.Contract.Model.Composite
{
    public class LinkViewFolder : NotificationObject
    {
        private readonly Guid _guidID;
        private string _strName;
        public Guid ID
        {
            get
            {
                return this._guidID;
            }
        }
        public string Name
        {
            get
            {
                return this._strName;
            }
            set
            {
                // Cleaning happens before SetAndNotify compares values, so assigning " a//b " when
                // "a/b" is already stored raises nothing. A null value throws inside
                // CleanFolderPath.
                value = FolderHelper.CleanFolderPath(value);
                this.SetAndNotify(ref this._strName, value, "Name");
            }
        }
        public LinkViewFolder(Guid guidId)
        {
            this._guidID = guidId;
        }
        /// <summary>
        /// Home sorts before every other folder, and two Home entries compare equal. Names that tie
        /// ignoring case fall back to the Guid order, so distinct IDs never compare as 0. A null
        /// argument throws when its ID is read.
        /// </summary>
        public class NameComparer : IComparer<LinkViewFolder>
        {
            public int Compare(LinkViewFolder x, LinkViewFolder y)
            {
                if (x.ID == KnownFolder.Home)
                {
                    if (y.ID == KnownFolder.Home)
                    {
                        return 0;
                    }
                    return -1;
                }
                else
                {
                    if (y.ID == KnownFolder.Home)
                    {
                        return 1;
                    }
                    int num = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                    if (num != 0)
                    {
                        return num;
                    }
                    return x.ID.CompareTo(y.ID);
                }
            }
        }
    }
}
