/*
 * Parameter object for a page fetch; the result factory matches this type to build page analysis
 * or page error results, which read these values.
 */
using Linker.Engine.AsyncOperation.GUIOperation;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class PageInfoParams
    {
        private readonly bool _bOverwrite;
        private readonly AsyncExchangeUpdate _exchangeUpdate;

        /// <summary>
        /// The constructor always replaces this initial true.
        /// </summary>
        private readonly bool _bIncludeContent = true;


        internal PageInfoParams(bool bIncludeContent, bool bOverwrite, AsyncExchangeUpdate exchangeUpdate)
        {
            _bIncludeContent = bIncludeContent;
            // Both page results pass this flag to StartUpdateLink.
            _bOverwrite = bOverwrite;
            _exchangeUpdate = exchangeUpdate;
        }

        public bool IncludeContent
        {
            get { return _bIncludeContent; }
        }

        public bool Overwrite
        {
            get { return _bOverwrite; }
        }

        public AsyncExchangeUpdate ExchangeUpdate
        {
            get { return _exchangeUpdate; }
        }
    }
}
