/*
 * Versioned page deltas for active sync: one carries the page's name, description, rating, expiry
 * and last-click date, and the other carries the results of checking the page online.
 */
using Linker.Online.Constants;
using Linker.Online.Model.Sync.Active.Common;
using System;

namespace Linker.Online.Model.Sync.Active.Link.LinkParts
{
    public class PageData : BaseDelta
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int? Rating { get; set; }
        public DateTimeOffset? DateExpires { get; set; }
        public DateTimeOffset? DateLastClick { get; set; }
    }
    public class PageOnlineData : BaseDelta
    {
        /// <summary>
        /// NotChecked is the enum's zero value, so a fresh instance starts with that status.
        /// </summary>
        public RemoteOnlineState OnlineStatus { get; set; }
        public string Path { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public string MIMEType { get; set; }
        public long? LoadTime { get; set; }

        public DateTimeOffset? DateLastCheck { get; set; }
    }
}
