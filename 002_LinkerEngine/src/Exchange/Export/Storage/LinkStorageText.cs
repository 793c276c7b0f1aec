/*
 * Base for text export targets: subclasses supply a writer through Output and release it in Close,
 * which does nothing here.
 */
namespace Linker.Engine.Exchange.Export.Storage
{
    using System.IO;

    public abstract class LinkStorageText : LinkStorage
    {

#region publics
        protected internal abstract TextWriter Output { get; }
        protected internal virtual void Close( ) { }
#endregion

#region privates
#endregion

    }
}
