/*
 * Reads and writes folder rows for a folder tree over one shared scope connection, mapping each
 * FolderEntity to a Folder on the way out. Plain lookups go through the cached CRUD operator. The
 * parent, child, path and move queries add their own SQL to the operator's SelectStatement and run
 * inside a scope from EnterUpdate. Most queries filter on "DateDeleted IS NULL", so soft-deleted
 * rows are skipped there. The iterator methods are lazy: no query runs and no scope is entered
 * until the caller starts enumerating.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Model;
using Linker.Storage.Persistence.Model.Table;
using Linker.Storage.Persistence.Mapper;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using Linker.Storage.Persistence.Helper;

namespace Linker.Storage.Persistence.Storage.Relation
{
    public class FolderStorage :
        IFolderStorage
    {
        private readonly IScopeConnection _scopeConnection;
        private readonly ICRUDOperator<FolderEntity> _crudOperator;

        /// <summary>
        /// Internal, so instances come from inside this assembly; the operator is taken from
        /// CRUDOperatorCache for this connection rather than built per call.
        /// </summary>
        internal FolderStorage(
            IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<FolderEntity>(_scopeConnection);
        }

        /// <summary>
        /// Returns the scope from EnterUpdate unchanged; disposing it ends the update.
        /// </summary>
        public IDisposable EnterLargeUpdate()
        {
            return _scopeConnection.EnterUpdate();
        }
        public IEnumerable<Folder> FetchAll()
        {
            foreach (FolderEntity dto in _crudOperator.FetchAll(_scopeConnection))
            {
                Folder folder = dto.ToDTO();
                yield return folder;
            }
            yield break;
        }
        /// <summary>
        /// For example, two live folders named Work under parent P give one entry keyed "P/Work"
        /// holding both, in ID order.
        /// </summary>
        public Dictionary<string, List<Folder>> FetchDuplicateName()
        {
            // The key comparer ignores case, so keys that differ only in case share one list.
            Dictionary<string, List<Folder>> dicDuplicates = new Dictionary<string, List<Folder>>(StringComparer.CurrentCultureIgnoreCase);
            List<Folder> list;

            string strSQLChildren = _crudOperator.SelectStatement;
            // Only live folders count, and parent and name are matched together, so a folder named
            // like a duplicate elsewhere is not returned.
            strSQLChildren += @"WHERE (ParentID, Name) IN (SELECT ParentID, Name FROM Folder WHERE DateDeleted IS NULL GROUP BY ParentID, Name HAVING COUNT(ID) > 1) AND DateDeleted IS NULL ORDER BY ID";

            foreach (FolderEntity item in _crudOperator.FetchWhere(_scopeConnection, strSQLChildren))
            {
                // Keyed by parent and name, so duplicates under different parents stay apart.
                string strKey = item.ParentID + "/" + item.Name;
                if (!dicDuplicates.TryGetValue(strKey, out list))
                {
                    list = new List<Folder>();
                    dicDuplicates[strKey] = list;
                }
                list.Add(item.ToDTO());
            }

            return dicDuplicates;
        }
        /// <summary>
        /// Returns null when no row has this ID; this method adds no DateDeleted filter.
        /// </summary>
        public Folder GetItem(
            Guid itemID)
        {
            Folder folder = null;
            FolderEntity dtoFolder = _crudOperator.FetchSingle(
                _scopeConnection,
                new { ID = itemID });

            if (dtoFolder != null)
            {
                folder = dtoFolder.ToDTO();
            }
            return folder;
        }

        /// <summary>
        /// Joins the folder's row to its parent's row and returns null when there is no parent row
        /// or the parent is soft-deleted; the child itself is not filtered by DateDeleted.
        /// </summary>
        public Folder GetParent(
            Guid itemID)
        {
            Folder folder = null;

            string strFetchParent = _crudOperator.SelectStatement;
            strFetchParent += @"JOIN Folder fldChild ON (fldChild.ParentID = Folder.ID)
                                WHERE fldChild.ID = @ID AND Folder.DateDeleted IS NULL";

            FolderEntity dtoFolder;
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                dtoFolder = scopeInstance.FetchSingle<FolderEntity>(strFetchParent, new { ID = itemID });
            }

            if (dtoFolder != null)
            {
                folder = dtoFolder.ToDTO();
            }
            return folder;
        }

        /// <summary>
        /// Matches a live child by exact parent ID and name, and returns null when none matches.
        /// </summary>
        public Folder GetChild(
            Guid parentID,
            string strChildName)
        {
            Folder folder = null;

            string strFetchChild = _crudOperator.SelectStatement;
            strFetchChild += @"WHERE ParentID = @ID AND Name = @Name AND DateDeleted IS NULL";

            FolderEntity dtoFolder;
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                dtoFolder = scopeInstance.FetchSingle<FolderEntity>(strFetchChild, new { ID = parentID, Name = strChildName });
            }

            if (dtoFolder != null)
            {
                folder = dtoFolder.ToDTO();
            }

            return folder;
        }
        /// <summary>
        /// Because of yield, the update scope stays open for the caller's whole enumeration and
        /// closes when enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<Folder> FetchChildren(
            Guid parentID)
        {
            string strSQLChildren = _crudOperator.SelectStatement;
            strSQLChildren += @"WHERE ParentID = @ID AND DateDeleted IS NULL";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (FolderEntity dtoFolder in scopeInstance.FetchAll<FolderEntity>(strSQLChildren, new { ID = parentID }))
                    yield return dtoFolder.ToDTO();
            }
        }

        public IEnumerable<Folder> FetchChildren(
            IEnumerable<Guid> enumParentIDs)
        {
            string strSQLChildren = _crudOperator.SelectStatement;
            strSQLChildren += @"WHERE ParentID IN @parentIDs AND DateDeleted IS NULL";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // The IDs go through Partition with a size of 950, and each group it yields runs
                // as its own IN query under the one scope; there is no ORDER BY, so rows come
                // group by group in no set order.
                foreach (IEnumerable<Guid> enumPartion in enumParentIDs.Partition(950))
                {
                    foreach (FolderEntity dtoFolder in scopeInstance.FetchAll<FolderEntity>(strSQLChildren, new { parentIDs = enumPartion }))
                        yield return dtoFolder.ToDTO();
                }
            }
        }
        /// <summary>
        /// Reparents every live child of parentFromID in one UPDATE, while soft-deleted children
        /// stay under the old parent. Each moved row gets DateModified set to local DateTime.Now
        /// and its ClientVersion raised by one.
        /// </summary>
        public void MoveChildren(
            Guid parentFromID,
            Guid parentToID)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                string strMove = @"UPDATE Folder SET ParentID = @parentToID, DateModified = @dateChange, ClientVersion = ClientVersion + 1 WHERE ParentID = @parentFromID AND DateDeleted IS NULL";
                scopeInstance.Execute(strMove, new { parentToID, parentFromID, dateChange = DateTime.Now });
            }
        }
        /// <summary>
        /// Walks upward by pushing the folder, then its parent and so on, until the parent query
        /// returns null, and popping the stack reverses the order. For C inside B inside A it
        /// pushes C, B, A and yields A, B, C. A soft-deleted ancestor ends the walk there, and an
        /// unknown folderID yields nothing.
        /// </summary>
        public IEnumerable<Folder> FetchPath(
            Guid folderID)
        {
            Stack<FolderEntity> stkPath = new Stack<FolderEntity>();
            string strFetchParent = _crudOperator.SelectStatement;
            strFetchParent += @"JOIN Folder fldChild ON (fldChild.ParentID = Folder.ID)
                                WHERE fldChild.ID = @ID AND Folder.DateDeleted IS NULL";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                FolderEntity dtoFolderChild = _crudOperator.FetchSingle(_scopeConnection, new { ID = folderID });

                while (dtoFolderChild != null)
                {
                    stkPath.Push(dtoFolderChild);
                    dtoFolderChild = scopeInstance.FetchSingle<FolderEntity>(strFetchParent, new { ID = dtoFolderChild.ID });
                }
            }

            while (stkPath.Count > 0)
            {
                yield return stkPath.Pop().ToDTO();
            }

            yield break;
        }

        /// <summary>
        /// FetchUpdate matches on the item's ParentID and Name. It gets a factory that builds a new
        /// entity from the item and an updater that copies the item onto a fetched entity.
        /// UpdateDTO then copies the resulting entity back into the item.
        /// </summary>
        public Folder AddItem(
            Guid parentID,
            Folder item)
        {
            return _crudOperator.FetchUpdate(_scopeConnection,
                "ParentID = @parentID AND Name = @name",
                new { parentID = item.ParentID, name = item.Name },
                () => { return item.ToEntity(); },
                dto => item.UpdateEntity(dto),
                true).UpdateDTO(item);
        }

        /// <summary>
        /// Uses the same FetchUpdate pattern as AddItem, but matches on ID.
        /// </summary>
        public Folder UpdateItem(
            Folder item)
        {
            return _crudOperator.FetchUpdate(_scopeConnection,
                new { ID = item.ID },
                () => { return item.ToEntity(); },
                dto => item.UpdateEntity(dto),
                true).UpdateDTO(item);
        }

        /// <summary>
        /// Deletes by ID only; this method does not touch child rows.
        /// </summary>
        public void DeleteItem(
            Folder item)
        {
            _crudOperator.DeleteWhere(_scopeConnection,
                new { ID = item.ID });
        }
    }
}
