/*
 * Versioned site deltas: one holds the description and rating, and the other holds the online
 * check status, URL, name and icon state.
 */
using Linker.Online.Constants;
using Linker.Online.Model.Sync.Active.Common;

namespace Linker.Online.Model.Sync.Active.Link.LinkParts
{
    public class SiteData : BaseDelta
    {
        public string Description { get; set; }
        public int? Rating { get; set; }
    }

    public class SiteOnlineData : BaseDelta
    {
        /// <summary>
        /// Starts as NotChecked, the zero value of RemoteOnlineState.
        /// </summary>
        public RemoteOnlineState OnlineStatus { get; set; }
        public string URL { get; set; }

        public string Name { get; set; }
        public RemoteIconOnlineState IconStatus { get; set; }
        public string IconPath { get; set; }
    }
}
