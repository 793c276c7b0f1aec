/*
 * Pairs a link's page data with its site data for passive sync.
 */
using Linker.Online.Model.Sync.Passive.Entity.LinkParts;

namespace Linker.Online.Model.Sync.Passive.Entity
{
  public class LinkData
  {
    public PageData Page { get; set; }
    public SiteData Site { get; set; }
  }
}
