using System;



using Linker.WPFGUI.WindowViewModel.Main;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace Linker.WPFGUI.Macro
{
    /// <summary>
    /// This class handles opening a new document.
    /// </summary>
    public static partial class DocumentFileMacros
    {
        #region - Object management
        /// <summary>
        /// Holds the shared application facilities object; its setter is private to this class.
        /// </summary>
        public static object AppFacilities { get; private set; }
        #endregion
    }
}
