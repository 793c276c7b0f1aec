/*
 * Holds nullable minimum, check and maximum versions next to a non-nullable count, which defaults
 * to zero while the versions default to null.
 */
namespace WelmeLio.Core.IO.SyncStore.Contract.Model
{
    public class VersionSpan
    {
        public ulong? MinVersion { get; set; }
        public ulong? CheckVersion { get; set; }
        public ulong Count { get; set; }
        public ulong? MaxVersion { get; set; }
    }
}
