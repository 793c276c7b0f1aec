/*
 * Summarises one location by its Guid and the minimum, maximum and count of its page IDs.
 */
using System;

namespace Linker.Online.Model.Sync.Passive.Summary
{
  public class LocationSummary
  {
    public Guid LocationID { get; set; }
    public long PageIDMax { get; set; }
    public long PageIDMin { get; set; }
    public long PageIDCount { get; set; }
  }
}
