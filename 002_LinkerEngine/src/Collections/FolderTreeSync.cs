/*
 * Tree of folders keyed by Guid, rooted at the folder from Folder.CreateHome; a new child is built
 * from its parent's ID and the given name.
 */
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Structure;
using System;

namespace Linker.Engine.Collections
{
    public class FolderTreeSync :
            TreeRoot<Guid, Folder>
    {
        public FolderTreeSync() : base(Folder.CreateHome())
        {
        }

        public override Folder CreateItem(TreeLeaf<Guid, Folder> treeLeafParent, string strName)
        {
            return (Folder.Create(treeLeafParent.ID, strName));
        }
    }
}
