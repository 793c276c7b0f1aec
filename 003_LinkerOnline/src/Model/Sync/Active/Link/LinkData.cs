/*
 * Bundles four parts of one link (page, site, and their online counterparts) as the payload of a
 * link change.
 */
using Linker.Online.Model.Sync.Active.Link.LinkParts;

namespace Linker.Online.Model.Sync.Active.Link
{
  public class LinkData
  {
    public PageData Page { get; set; }
    public SiteData Site { get; set; }
    public PageOnlineData PageOnline { get; set; }
    public SiteOnlineData SiteOnline { get; set; }
  }
}
