/*
 * Carries a batch of tag-page pairing changes with total and block version figures, pushed and
 * fetched by the active sync repository.
 */
using System.Collections.Generic;
using Linker.Online.Model.Sync.Active.Common;

namespace Linker.Online.Model.Sync.Active.TagPage
{
  public class TagPageSync
  {
    public BlockVersion VersionTotal { get; set; }
    public BlockVersion VersionBlock { get; set; }
    public List<TagPageReference> Changes { get; set; }
  }
}
