/*
 * Carries an identifier and an unsigned 64-bit server version, with no entity value attached.
 */
namespace WelmeLio.Core.IO.SyncStore.Contract.Model
{
    public class EntityDelete<TID>
    {
        public TID ID { get; set; }
        public ulong ServerVersion { get; set; }
    }
}
