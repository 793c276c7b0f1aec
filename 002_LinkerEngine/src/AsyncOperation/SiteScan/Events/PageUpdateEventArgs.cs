using System;
using Linker.Engine.AsyncOperation.SiteScan.Extras;

namespace Linker.Engine.AsyncOperation.SiteScan.Events
{
    /// <summary>
    /// Arguments of PageUpdateEventHandler, raised when a scanned page is added or found changed.
    /// </summary>
    public class PageUpdateEventArgs : EventArgs
    {
        public PageUpdateEventArgs(ChangeType changeType, SitePage sitePage)
        {
            Change = changeType;
            Page = sitePage;
        }

        public ChangeType Change { get; }

        public SitePage Page { get; }
    }
}
