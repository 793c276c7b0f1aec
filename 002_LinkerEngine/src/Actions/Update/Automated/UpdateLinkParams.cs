/*
 * Input for storing an online page check: the update exchange, the fetched page info, and whether
 * existing values may be overwritten.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;

namespace Linker.Engine.Actions.Update.Automated
{
    internal class UpdateLinkParams
    {
        #region Properties

        public AsyncExchangeUpdate Exchange { get; set; }

        public PageInfo PageInfo { get; set; }

        public bool Overwrite { get; set; }

        #endregion
    }
}
