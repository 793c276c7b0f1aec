// Part of the stand-in for the online service (see Program.cs): one kind of sync record, stored through
// 010's FileStore in a folder per bucket, with 003's serializers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.IO.SyncStore.Contract.Interface;
using WelmeLio.Core.IO.SyncStore.Contract.Model;
using WelmeLio.Core.IO.SyncStore.Engine;
using WelmeLio.Core.IO.SyncStore.Specific;

namespace Linker.OnlineService
{
    /// <summary>
    /// The sync store of one record kind: pushed records are put with their known server version,
    /// the reply holds every record from the asked version on, the pushed ones with their new
    /// versions among them.
    /// </summary>
    public class SyncKind<TID, TEntity> : ISyncKind
    {
        #region Fields

        private readonly string _strDataPath;
        private readonly IEntitySerializer<TID, TEntity> _serializer;

        #endregion

        #region Construction

        public SyncKind(string dataPath, IEntitySerializer<TID, TEntity> serializer)
        {
            _strDataPath = dataPath;
            _serializer = serializer;
        }

        #endregion

        #region Methods

        public MemoryStream Exchange(Guid bucketId, Stream pushed, ulong maxServerVersion, bool mayUpdate)
        {
            FileAcessor<TID, TEntity> accessor = new FileAcessor<TID, TEntity>(_serializer);
            List<EntityReference<TID, TEntity>> lstUpdates = new List<EntityReference<TID, TEntity>>();
            List<EntityDelete<TID>> lstDeletes = new List<EntityDelete<TID>>();

            accessor.ExtractChanges(pushed, lstUpdates, lstDeletes);

            if (lstUpdates.Count + lstDeletes.Count > 0)
            {
                if (!mayUpdate)
                {
                    return null;
                }

                Open(bucketId).PutChanges(lstUpdates, lstDeletes);
            }

            MemoryStream reply = new MemoryStream();
            accessor.WriteChanges(reply, Open(bucketId).FetchChanges(maxServerVersion));
            reply.Position = 0;

            return reply;
        }

        public VersionSpan Versions(Guid bucketId)
        {
            return Open(bucketId).FetchVersions();
        }

        /// <summary>
        /// The IDs of the live records.
        /// </summary>
        public List<TID> FetchIDs(Guid bucketId)
        {
            return Open(bucketId).FetchCurrent().Select(entity => entity.ID).ToList();
        }

        private FileStore<TID, TEntity> Open(Guid bucketId)
        {
            return new FileStore<TID, TEntity>(new BinaryStorageFile(_strDataPath, bucketId.ToString()), _serializer);
        }

        #endregion
    }
}
