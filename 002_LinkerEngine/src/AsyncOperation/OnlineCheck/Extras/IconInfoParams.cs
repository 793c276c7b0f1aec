/*
 * Carries the exchange update into an icon fetch as its parameter object; the result factory
 * recognises this type to build either an icon download or an icon error result.
 */
using Linker.Engine.AsyncOperation.GUIOperation;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class IconInfoParams
    {
        #region Fields

        private readonly AsyncExchangeUpdate _exchangeUpdate;

        #endregion Fields

        #region Constructor

        internal IconInfoParams(AsyncExchangeUpdate exchangeUpdate)
        {
            _exchangeUpdate = exchangeUpdate;
        }

        #endregion Constructor

        #region public Properties

        public AsyncExchangeUpdate ExchangeUpdate
        {
            get { return _exchangeUpdate; }
        }

        #endregion public Properties
    }
}
