/*
 * Minimum, check and maximum server versions of an active sync block.
 */
namespace Linker.Online.Model.Sync.Active.Common
{
    public class BlockVersion
    {
        public ulong MinVersion { get; set; }
        public ulong CheckVersion { get; set; }
        public ulong MaxVersion { get; set; }
    }
}
