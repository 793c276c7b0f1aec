/*
 * Records one change to a tag-page pairing, naming the tag by Guid and the page by a long ID.
 */
using System;
using Linker.Online.Constants;
using Linker.Online.Model.Sync.Active.Common;

namespace Linker.Online.Model.Sync.Active.TagPage
{
  public class TagPageReference : BaseDelta
  {
    public SyncChange Change { get; set; }
    public Guid TagID { get; set; }
    public long PageID { get; set; }
  }
}
