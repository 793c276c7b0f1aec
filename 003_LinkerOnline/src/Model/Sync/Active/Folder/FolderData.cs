/*
 * Folder body in active sync: parent folder Guid, name and depth.
 */
using System;

namespace Linker.Online.Model.Sync.Active.Folder
{
    public class FolderData
    {
        public Guid ParentID { get; set; }

        public string Name { get; set; }

        public int Depth { get; set; }
    }
}
