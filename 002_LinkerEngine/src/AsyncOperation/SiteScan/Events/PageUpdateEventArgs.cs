using System;

namespace Linker.Engine.AsyncOperation.SiteScan.Events
{
    /// <summary>
    /// Arguments of PageUpdateEventHandler, raised when a scanned page is added or found changed.
    /// </summary>
    public class PageUpdateEventArgs : EventArgs
    {
    }
}
