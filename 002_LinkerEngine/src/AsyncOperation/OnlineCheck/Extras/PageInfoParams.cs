using Linker.Engine.AsyncOperation.GUIOperation;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Extras
{
    /// <summary>
    /// Carries the exchange and options for a page check; the factory uses the type to choose page
    /// results.
    /// </summary>
    public class PageInfoParams
    {
        #region Fields

        private readonly AsyncExchangeUpdate _exchangeUpdate;

        private bool _includeContent;

        private bool _overwrite;

        #endregion Fields

        #region Constructor

        internal PageInfoParams(AsyncExchangeUpdate exchangeUpdate)
        {
            _exchangeUpdate = exchangeUpdate;
        }

        #endregion Constructor

        #region public Properties

        public AsyncExchangeUpdate ExchangeUpdate
        {
            get { return _exchangeUpdate; }
        }

        /// <summary>
        /// Gets or sets IncludeContent.
        /// </summary>
        /// <value>boolean value for IncludeContent.</value>
        public bool IncludeContent
        {
            get { return _includeContent; }

            set
            {
                _includeContent = value;
            }
        }

        /// <summary>
        /// Passed unchanged with each page update to StartUpdateLink.
        /// </summary>
        public bool Overwrite
        {
            get { return _overwrite; }

            set
            {
                _overwrite = value;
            }
        }

        #endregion public Properties
    }
}
