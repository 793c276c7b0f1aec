/*
 * Holds a tag's name and its display colour as a plain integer.
 */
namespace Linker.Online.Model.Sync.Active.Tag
{
  public class TagData
  {
    public string Name { get; set; }
    public int DisplayColor { get; set; }
  }
}
