/*
 * Holds a page's path, name and description, an optional rating, and optional expiry and
 * last-click times carrying UTC offsets.
 */
using System;

namespace Linker.Online.Model.Sync.Passive.Entity.LinkParts
{
  public class PageData
  {
    public string Path { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int? Rating { get; set; }
    public DateTimeOffset? DateExpires { get; set; }
    public DateTimeOffset? DateLastClick { get; set; }
  }
}
