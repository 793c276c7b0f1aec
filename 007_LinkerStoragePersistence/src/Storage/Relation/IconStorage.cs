/*
 * Stores site icon images keyed by icon path through a cached CRUD operator on a shared scope
 * connection. Reads and deletes run under EnterLock, and writes run under EnterUpdate. A write
 * with no image removes the row for that path instead of storing one.
 */
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Model;
using Linker.Storage.Persistence.Model.Table;
using Linker.Storage.Persistence.Mapper;

namespace Linker.Storage.Persistence.Storage.Relation
{
    public class IconStorage :
        IIconStorage
    {
        private readonly IScopeConnection _scopeConnection;
        private readonly ICRUDOperator<SiteOnlineEntity> _crudOpSiteOnline;
        private readonly ICRUDOperator<OnlineIconEntity> _crudOpOnlineIcon;

        internal IconStorage(
            IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;

            _crudOpSiteOnline = CRUDOperatorCache.Operator<SiteOnlineEntity>(_scopeConnection);
            _crudOpOnlineIcon = CRUDOperatorCache.Operator<OnlineIconEntity>(_scopeConnection);
        }

        /// <summary>
        /// Fetches the single row matching iconPath and maps it with ToDTO while the lock is held.
        /// </summary>
        public OnlineIcon FetchIcon(
            string iconPath)
        {
            using (_scopeConnection.EnterLock())
            {
                OnlineIconEntity iconEntity = _crudOpOnlineIcon.FetchSingle(
                    _scopeConnection,
                    new { iconPath = iconPath });

                return iconEntity.ToDTO();
            }
        }

        /// <summary>
        /// When HaveImage is false the row for the path is deleted. Otherwise FetchUpdate matches
        /// on the path, with CreateIcon as the factory for a new entity and UpdateEntity to copy
        /// the icon onto a fetched one.
        /// </summary>
        public void UpdateIcon(
            OnlineIcon onlineIcon)
        {
            using (_scopeConnection.EnterUpdate())
            {
                if (!onlineIcon.HaveImage)
                {
                    _crudOpOnlineIcon.DeleteWhere(
                        _scopeConnection,
                        new { onlineIcon.IconPath });
                }
                else
                {
                    _crudOpOnlineIcon.FetchUpdate(_scopeConnection,
                        new { iconPath = onlineIcon.IconPath },
                        () => { return OnlineMapper.CreateIcon(onlineIcon.IconPath); },
                        dto => OnlineMapper.UpdateEntity(onlineIcon, dto),
                        true);
                }
            }
        }

        /// <summary>
        /// Only a null array deletes. A non-null array, even one of length zero, is written to
        /// Image, with CreateIcon given as the factory for a new row.
        /// </summary>
        public void UpdateIcon(
            string iconPath,
            byte[] abIcon)
        {
            using (_scopeConnection.EnterUpdate())
            {
                if (abIcon == null)
                {
                    _crudOpOnlineIcon.DeleteWhere(
                        _scopeConnection,
                        new { iconPath = iconPath });
                }
                else
                {
                    _crudOpOnlineIcon.FetchUpdate(_scopeConnection,
                        new { iconPath = iconPath },
                        () => { return OnlineMapper.CreateIcon(iconPath); },
                        dto => dto.Image = abIcon,
                        true);
                }
            }
        }

        /// <summary>
        /// Deletes by path under the lock; this is the same delete UpdateIcon performs when there
        /// is no image.
        /// </summary>
        public void DeleteIcon(
            string iconPath)
        {
            using (_scopeConnection.EnterLock())
            {
                _crudOpOnlineIcon.DeleteWhere(
                    _scopeConnection,
                    new { iconPath = iconPath });
            }
        }
    }
}
