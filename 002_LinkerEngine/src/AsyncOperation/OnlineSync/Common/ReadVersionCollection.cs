/*
 * Stores the last-read server version for each sync entity under a lock. Only single-flag entity
 * values are accepted as keys, and GetSyncEntities combines every stored key back into one flag
 * value.
 */
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;

namespace Linker.Engine.AsyncOperation.OnlineSync.Common
{
    public class ReadVersionCollection
    {
        #region Fields

        private readonly object _lockObject = new object();

        private readonly Dictionary<SyncEntity, ulong> _readServerVersion =
            new Dictionary<SyncEntity, ulong>();

        #endregion // Fields

        #region Constructors

        public ReadVersionCollection()
        {
        }

        #endregion // Constructors

        #region Properties

        public ulong this[SyncEntity syncEntity]
        {
            get
            {
                lock (_lockObject)
                {
                    // An entity with no stored version reads as 0.
                    return _readServerVersion.TryGetValue(syncEntity, out var ulVersion) ? ulVersion : 0;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    // None and combined flags are ignored without error. For example, 4 passes
                    // because 4 & 3 is 0, while 6 fails because 6 & 5 is 4.
                    if (IsSingleBitSet((uint)syncEntity) == false)
                        return;

                    _readServerVersion[syncEntity] = value;
                }
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Keeps an existing version and only records the first one seen for an entity, under the
        /// same single-flag rule as the indexer.
        /// </summary>
        public void SetIfMissing(SyncEntity syncEntity, ulong serverVersion)
        {
            lock (_lockObject)
            {
                if (IsSingleBitSet((uint) syncEntity) == false)
                    return;

                if (_readServerVersion.ContainsKey(syncEntity))
                    return;

                _readServerVersion[syncEntity] = serverVersion;
            }
        }

        public void Remove(SyncEntity syncEntity)
        {
            lock (_lockObject)
            {
                _readServerVersion.Remove(syncEntity);
            }
        }

        /// <summary>
        /// Returns None when nothing is stored. The result is the bitwise OR of every key, so keys
        /// 1 and 4 give 5.
        /// </summary>
        public SyncEntity GetSyncEntities()
        {
            var syncEntities = SyncEntity.None;

            lock (_lockObject)
            {
                foreach (var ePair in _readServerVersion)
                    syncEntities |= ePair.Key;
            }

            return syncEntities;
        }

        bool IsSingleBitSet(uint intVal)
        {
            return intVal != 0 && (intVal & (intVal - 1)) == 0;
        }

        #endregion // Methods
    }
}
