/*
 * Carries a batch of link changes with total and per-block version figures for an active sync
 * exchange.
 */
using System.Collections.Generic;
using Linker.Online.Model.Sync.Active.Common;

namespace Linker.Online.Model.Sync.Active.Link
{
  public class LinkSync
  {
    public BlockVersion VersionTotal { get; set; }
    public BlockVersion VersionBlock { get; set; }
    public List<LinkReference> Changes { get; set; }
  }
}
