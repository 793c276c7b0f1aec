/*
 * Identifies a link by its site and page IDs, with value equality so equal pairs match in hashed
 * collections.
 */
namespace Linker.Online.Model.Sync.Passive.Common
{
  public class LinkKey
  {
    public long SiteID { get; set; }
    public long PageID { get; set; }

    public override bool Equals(object other)
    {
      // The as-cast gives null for a null or differently typed argument, so Equals returns false
      // there.
      var equal = other as LinkKey;

      if (equal == null)
        return false;

      return this.SiteID == equal.SiteID && this.PageID == equal.PageID;
    }

    public override int GetHashCode()
    {
      // Hash is ((13*7)+site hash)*7+page hash in int arithmetic.
      int hash = 13;
      hash = (hash * 7) + SiteID.GetHashCode();
      hash = (hash * 7) + PageID.GetHashCode();

      return hash;
    }
  }
}
