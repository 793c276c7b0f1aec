/*
 * Holds the integer order of a tag-page entry for passive sync.
 */
namespace Linker.Online.Model.Sync.Passive.Entity
{
  public class TagPageData
  {
    public int Order { get; set; }
  }
}
