/*
 * A tag change record: a SyncChange value plus its TagData, on a delta base typed by Guid.
 */
using System;
using Linker.Online.Model.Sync.Active.Common;
using Linker.Online.Constants;

namespace Linker.Online.Model.Sync.Active.Tag
{
  public class TagReference : BaseDeltaIdentity<Guid>
  {
    public SyncChange Change { get; set; }
    public TagData Data { get; set; }
  }
}
