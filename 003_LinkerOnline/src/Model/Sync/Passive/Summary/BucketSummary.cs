/*
 * Lists a bucket's per-location page ID summaries, split into tag locations and folder locations.
 */
using System.Collections.Generic;

namespace Linker.Online.Model.Sync.Passive.Summary
{
  public class BucketSummary
  {
    public List<LocationSummary> Tags { get; set; }
    public List<LocationSummary> Folders { get; set; }
  }
}
