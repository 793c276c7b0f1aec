/*
 * Describes a block of versions as an entry count plus optional minimum, check and maximum
 * versions, returned by the passive version endpoints.
 */
namespace Linker.Online.Model.Sync.Passive.Common
{
  public class BlockVersion
  {
    public ulong? MinVersion { get; set; }
    public ulong? CheckVersion { get; set; }
    public ulong Count { get; set; }
    public ulong? MaxVersion { get; set; }
  }
}
