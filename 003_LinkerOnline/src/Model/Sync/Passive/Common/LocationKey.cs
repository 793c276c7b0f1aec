/*
 * Pairs a location Guid with a page ID, and compares by value so two keys with the same pair count
 * as equal and hash alike.
 */
using System;

namespace Linker.Online.Model.Sync.Passive.Common
{
  public class LocationKey
  {
    public Guid LocationID { get; set; }
    public long PageID { get; set; }

    public override bool Equals(object other)
    {
      // A null or non-LocationKey argument makes the as-cast yield null, so Equals returns false.
      var equal = other as LocationKey;

      if (equal == null)
        return false;

      return this.LocationID == equal.LocationID && this.PageID == equal.PageID;
    }

    public override int GetHashCode()
    {
      // Mixes both hashes as ((13*7)+Guid hash)*7+page hash, matching the fields Equals compares.
      int hash = 13;
      hash = (hash * 7) + LocationID.GetHashCode();
      hash = (hash * 7) + PageID.GetHashCode();

      return hash;
    }
  }
}
