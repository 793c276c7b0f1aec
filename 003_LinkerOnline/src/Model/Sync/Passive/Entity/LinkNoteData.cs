/*
 * Holds the single note string of a link note entry for passive sync.
 */
namespace Linker.Online.Model.Sync.Passive.Entity
{
  public class LinkNoteData
  {
    public string Note { get; set; }
  }
}
