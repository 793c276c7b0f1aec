/*
 * Pairs an identifier and an unsigned 64-bit server version with an entity value of type TEntity.
 */
namespace WelmeLio.Core.IO.SyncStore.Contract.Model
{
    public class EntityReference<TID, TEntity>
    {
        public TID ID { get; set; }
        public ulong ServerVersion { get; set; }
        public TEntity Entity { get; set; }
    }
}
