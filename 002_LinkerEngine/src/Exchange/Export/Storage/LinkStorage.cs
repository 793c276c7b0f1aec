/*
 * Empty base class from which the text export storage types derive.
 */
namespace Linker.Engine.Exchange.Export.Storage
{
    public class LinkStorage
    {
#region publics
#endregion
    }
}
