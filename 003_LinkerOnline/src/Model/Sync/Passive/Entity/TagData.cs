/*
 * Holds a tag's name and its integer display colour for passive sync.
 */
namespace Linker.Online.Model.Sync.Passive.Entity
{
  public class TagData
  {
    public string Name { get; set; }
    public int DisplayColor { get; set; }
  }
}
