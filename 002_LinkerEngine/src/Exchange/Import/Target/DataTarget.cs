/*
 * Base for writing imported links into storage. It fetches the link edit storage lazily and opens
 * a link view storage through the OpenLinkViewStorage hook, caching it until Close or
 * CloseLinkViewStorage clears it. Folder navigation here does nothing and returns false;
 * subclasses decide where links go.
 */
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.Relation;

namespace Linker.Engine.Exchange.Import.Target
{
    public class DataTarget
    {
        private readonly IWebLynxStorage _linkerStorage;
        private ILinkStorage _linkEditStorage;
        private ILinkViewUpdate _storageCurrent;

        public DataTarget(IWebLynxStorage linkerStorage)
        {
            _linkerStorage = linkerStorage;
        }

        protected internal IWebLynxStorage LinkerStorage
        {
            get { return _linkerStorage; }
        }

        protected ILinkStorage EditLinkStorage
        {
            get
            {
                if (_linkEditStorage == null)
                {
                    _linkEditStorage = _linkerStorage.LinkEditStorage;
                }

                return _linkEditStorage;
            }
        }

        /// <summary>
        /// The base hook returns null, so the result is not cached and the hook runs again on each
        /// read.
        /// </summary>
        public ILinkViewUpdate LinkViewStorage
        {
            get
            {
                if (_storageCurrent == null)
                {
                    _storageCurrent = OpenLinkViewStorage();
                }

                return _storageCurrent;
            }
        }

        public Linker.Storage.Contract.Model.LinkEdit OpenLink(ILinkIDEquate linkID)
        {
            return EditLinkStorage.OpenLink(linkID);
        }

        public virtual bool MoveTo(string strFolderPath)
        {
            return false;
        }

        public virtual bool Enter(string strFolderPath)
        {
            return false;
        }

        public virtual bool Exit()
        {
            return false;
        }

        public virtual void Close()
        {
            // Only the cached view is dropped; the next LinkViewStorage read opens one again.
            _storageCurrent = null;
        }

        protected virtual ILinkViewUpdate OpenLinkViewStorage()
        {
            return null;
        }

        /// <summary>
        /// Lets a subclass drop the view when its target changes, so the next read opens a view for
        /// the new place.
        /// </summary>
        protected void CloseLinkViewStorage()
        {
            _storageCurrent = null;
        }
    }
}
