/*
 * Points every import at one construct link view, created from the storage when the target is
 * built. After Close the view is gone, so LinkViewStorage then returns null.
 */
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;

namespace Linker.Engine.Exchange.Import.Target
{
    public class DataTargetConstruct : DataTarget
    {
        private ILinkViewUpdate _linkViewStorage;

        public DataTargetConstruct(IWebLynxStorage docCurrent)
            : base(docCurrent)
        {
            _linkViewStorage = LinkerStorage.CreateLinkViewUpdateConstruct();
        }

        public override void Close()
        {
            _linkViewStorage = null;
            base.Close();
        }

        protected override ILinkViewUpdate OpenLinkViewStorage()
        {
            return _linkViewStorage;
        }
    }
}
