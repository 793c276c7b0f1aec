/*
 * A root folder node that adds nothing beyond the shared holder fields and children.
 */
namespace Linker.Storage.Chrome.Contract.Model
{
    using Linker.Storage.Chrome.Contract.Model.Common;
   
    public class BookmarkRoot : BookmarkHolder
    { 
    }
}
