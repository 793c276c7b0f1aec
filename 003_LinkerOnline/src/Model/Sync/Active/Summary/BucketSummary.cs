/*
 * Lists the tag and folder summaries of a bucket, each a named location with its block version.
 */
using System.Collections.Generic;

namespace Linker.Online.Model.Sync.Active.Summary
{
  public class BucketSummary
  {
    public List<LocationSummary> Tags { get; set; }
    public List<LocationSummary> Folders { get; set; }
  }
}
