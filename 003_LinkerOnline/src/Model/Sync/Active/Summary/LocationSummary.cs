/*
 * Names one location and holds its block version, as listed in the active bucket summary.
 */
using Linker.Online.Model.Sync.Active.Common;

namespace Linker.Online.Model.Sync.Active.Summary
{
  public class LocationSummary
  {
    public string Name { get; set; }
    public BlockVersion VersionBlock { get; set; }
  }
}
