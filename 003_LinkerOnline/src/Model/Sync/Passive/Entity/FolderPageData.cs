/*
 * Holds the integer order of a folder-page entry for passive sync.
 */
namespace Linker.Online.Model.Sync.Passive.Entity
{
  public class FolderPageData
  {
    public int Order { get; set; }
  }
}
