/*
 * Holds a site's path, description and optional rating for passive sync.
 */
namespace Linker.Online.Model.Sync.Passive.Entity.LinkParts
{
  public class SiteData
  {
    public string Path { get; set; }
    public string Description { get; set; }
    public int? Rating { get; set; }
  }
}
