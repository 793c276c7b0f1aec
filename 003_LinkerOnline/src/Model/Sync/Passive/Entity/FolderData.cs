/*
 * Holds a folder's parent Guid, name and integer depth for passive sync.
 */
using System;

namespace Linker.Online.Model.Sync.Passive.Entity
{
  public class FolderData
  {
    public Guid ParentID { get; set; }
    public string Name { get; set; }
    public int Depth { get; set; }
  }
}
