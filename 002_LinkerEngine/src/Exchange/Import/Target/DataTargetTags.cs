/*
 * Sends every import to one link view created for the given tags when the target is built. Close
 * drops that view, after which LinkViewStorage returns null.
 */
using System.Collections.Generic;

using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Model;

namespace Linker.Engine.Exchange.Import.Target
{
    public class DataTargetTags : DataTarget
    {
        private ILinkViewUpdate _linkViewStorage;

        public DataTargetTags(IWebLynxStorage docCurrent, IEnumerable<Tag> enumTags) : base(docCurrent)
        {
            _linkViewStorage = LinkerStorage.CreateLinkViewUpdateTags(enumTags);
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
