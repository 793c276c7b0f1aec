/*
 * Carries a storage exchange, a source selection, a link count and a browser ID as input for a
 * browse-links read.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Model;

namespace Linker.Engine.Actions.ReadDelta
{
    internal class FetchBrowseLinksParams
    {
        #region Properties

        public AsyncExchangeRead Exchange { get; set; }

        public SourceSelection Selection { get; set; }

        public int LinkCount { get; set; }

        public string BrowserID { get; set; }

        #endregion
    }
}
