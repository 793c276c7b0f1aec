/*
 * Carries a batch of tag changes with total and block version figures, pushed and fetched by the
 * active sync repository.
 */
using System.Collections.Generic;
using Linker.Online.Model.Sync.Active.Common;

namespace Linker.Online.Model.Sync.Active.Tag
{
  public class TagSync
  {
    public BlockVersion VersionTotal { get; set; }
    public BlockVersion VersionBlock { get; set; }
    public List<TagReference> Changes { get; set; }
  }
}
