/*
 * Reports which DisplayElements it shows and a Frequency, and starts a refresh for given elements.
 */
using Linker.Engine.Constant;

namespace Linker.WPFGUI.Interfaces
{
    public interface IRefreshable
    {
        #region - Interface - Properties
        DisplayElements Elements { get; }

        int Frequency { get; }
        #endregion

        #region - Interface - Refreshing

        void StartRefresh(DisplayElements displayElements);

        #endregion
    }
}
