/*
 * A link change record: a SyncChange value plus its LinkData, on a delta base typed by string.
 */
using Linker.Online.Model.Sync.Active.Common;
using Linker.Online.Constants;

namespace Linker.Online.Model.Sync.Active.Link
{
  public class LinkReference : BaseDeltaIdentity<string>
  {
    public SyncChange Change { get; set; }
    public LinkData Data { get; set; }
  }
}
