using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Model;
using Linker.Storage.Persistence.Mapper;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.Relation
{
    /// <summary>
    /// Data access for Tag rows, built on one scope connection shared by every call made through
    /// this instance.
    /// </summary>
    public class TagStorage : ITagStorage
    {
        #region Members

        // Store the scope connection object
        readonly IScopeConnection _scopeConnection;
        readonly ICRUDOperator<Model.Table.TagEntity> _crudOperator;

        #endregion

        #region Constructor

        internal TagStorage(IScopeConnection scopeConnection)
        {
            // Store the scope connection object
            _scopeConnection = scopeConnection;

            _crudOperator = CRUDOperatorCache.Operator<TagEntity>(_scopeConnection);
        }

        #endregion

        #region ITagStorage Members

        /// <summary>
        /// Soft lock to help improve performance in large batch update scenarios
        /// </summary>
        public IDisposable EnterLargeUpdate()
        {
            // The returned lock is held until the caller disposes it, so wrap batch updates in a
            // using block.
            return _scopeConnection.EnterLock();
        }

        // Get an enumeration of the tags
        public IEnumerable<Contract.Model.Tag> FetchAll()
        {
            // Read each row of the table into
            foreach (var tagdto in _crudOperator.FetchAll(_scopeConnection))
            {
                // Make dto
                var tag = TagMapper.ToDTO(tagdto);

                // Return this tag
                yield return tag;
            }
        }

        /// <summary>
        /// Groups active tags whose name occurs on more than one row. The subquery counts every Tag
        /// row, soft-deleted ones included, so a name with one active row and one deleted row comes
        /// back as a list with a single tag.
        /// </summary>
        public Dictionary<string, List<Contract.Model.Tag>> FetchDuplicateName()
        {
            // Create the empty dictionary
            var dict = new Dictionary<string, List<Contract.Model.Tag>>(StringComparer.CurrentCultureIgnoreCase);

            List<Contract.Model.Tag> listDup;

            // Fetch statement and where clause
            var strFetch = _crudOperator.SelectStatement;

            // Create where clause
            strFetch += "WHERE Name IN (SELECT Name FROM Tag GROUP BY Name HAVING COUNT(ID) > 1) AND DateDeleted IS NULL ORDER BY ID";

            // Read each row of the table into
            foreach (var tagdto in _crudOperator.FetchWhere(_scopeConnection, strFetch))
            {
                // Make dto
                var tag = TagMapper.ToDTO(tagdto);

                // The first row seen for a name creates its list. ORDER BY ID keeps each list in
                // ID order.
                if (!dict.TryGetValue(tagdto.Name, out listDup))
                {
                    listDup = new List<Contract.Model.Tag>();
                    dict[tagdto.Name] = listDup;
                }

                listDup.Add(tag);
            }

            return dict;
        }

        /// <summary>
        /// Returns null when no row has this ID.
        /// </summary>
        public Contract.Model.Tag GetItem(Guid id)
        {
            Contract.Model.Tag result = null;

            var dto = _crudOperator.FetchSingle(_scopeConnection, new { ID = id });

            if (dto != null)
            {
                result = TagMapper.ToDTO(dto);
            }

            return result;
        }

        /// <summary>
        /// Returns null when no active tag has this exact name. If several active rows share the
        /// name, only one of them comes back.
        /// </summary>
        public Contract.Model.Tag FindItem(string strName)
        {
            Contract.Model.Tag result = null;

            // Fetch statement and where clause
            var strFetch = _crudOperator.SelectStatement;

            // Where clause
            strFetch += "WHERE Name = @Name AND DateDeleted IS NULL";

            TagEntity dto;

            using (var scope = _scopeConnection.EnterUpdate())
            {
                // Read the one row from the table for the name specified
                dto = DTOMacro.FetchSingle<TagEntity>(scope, strFetch, new { Name = strName });
            }

            if (dto != null)
            {
                // Create and populate the wrapper
                result = TagMapper.ToDTO(dto);
            }

            return result;
        }

        // Add an item, or update the one with the same name
        public Contract.Model.Tag AddItem(Contract.Model.Tag item)
        {
            // Matches by name, not by ID. An existing row with this name is updated from the item;
            // otherwise a new row is inserted from it.
            var dtoNew = _crudOperator.FetchUpdate(_scopeConnection,
                "Name = @name",
                new { name = item.Name },
                fnLoad:() => TagMapper.ToEntity(item),
                fnUpdate:dto => TagMapper.UpdateEntity(item, dto),
                bInsertIfMissing:true);

            // The returned tag merges the stored entity back into the item, so read any generated
            // values from the result, not from the argument.
            return TagMapper.UpdateDTO(dtoNew, item);
        }

        /// <summary>
        /// Matches by ID and inserts when no row has it, so an unknown ID creates a tag instead of
        /// failing.
        /// </summary>
        public Contract.Model.Tag UpdateItem(Contract.Model.Tag item)
        {
            var dtoNew = _crudOperator.FetchUpdate(_scopeConnection,
                new { item.ID },
                fnLoad: () => TagMapper.ToEntity(item),
                fnUpdate: dto =>
                {
                    TagMapper.UpdateEntity(item, dto);
                },
                bInsertIfMissing: true);

            return TagMapper.UpdateDTO(dtoNew, item);
        }

        // Remove an item from our list
        public void DeleteItem(Contract.Model.Tag item)
        {
            _crudOperator.DeleteWhere(_scopeConnection, new { item.ID });
        }

        #endregion
    }
}
