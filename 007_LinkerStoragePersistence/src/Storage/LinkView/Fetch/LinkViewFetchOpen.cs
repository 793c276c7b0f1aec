/*
 * Fetches links for one named view kind (OpenType), fixed at construction. The CheckedOut,
 * MyNotes, Recent and Bookmarks views set IncludeFolders to true. Deleted, and any other value,
 * leaves IncludeFolders at whatever the base class set.
 */
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model.Parameter;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace Linker.Storage.Persistence.Storage.LinkView.Fetch
{
    public class LinkViewFetchOpen : LinkViewFetch
    {
        readonly OpenType _viewType;
 
        internal LinkViewFetchOpen(IScopeConnection scopeConnection, ListFilterQP listFilter, OpenType viewType)
        : base(scopeConnection, listFilter)
        {
            _viewType = viewType;
            switch (_viewType)
            {
                case OpenType.CheckedOut:
                case OpenType.MyNotes:
                case OpenType.Recent:
                case OpenType.Bookmarks:
                    IncludeFolders = true;
                    break;

                case OpenType.Deleted:
                    break;
            }
        }

        public OpenType ViewType => _viewType;
    }
}
