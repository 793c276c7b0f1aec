/*
 * Base for sync deltas stamped with a server version, with an optional typed ID in the subclass.
 */
namespace Linker.Online.Model.Sync.Active.Common
{
    public class BaseDelta
    {
        public ulong ServerVersion { get; set; }
    }

    public class BaseDeltaIdentity<T> : BaseDelta
    {
        public T ID { get; set; }
    }
}
