/*
 * Option keys are slash-separated paths made from a root name and a leaf, e.g.
 * LinkCheck/NewEnabled. Roots live in OptionPathRoots, and keys are split across OptionPathFile,
 * OptionPathUser and the empty OptionPathApplication. All are const, so each joined key is itself
 * a compile-time constant usable in switch cases and attribute arguments.
 */
namespace Linker.Engine.Constant
{
    /// <summary>
    /// Root segments shared by the key classes below.
    /// </summary>
    public class OptionPathRoots
    {
        public const string ApplicationBase = "Application";

        public const string DefaultsBase = "Defaults";

        public const string LandingZone = "LandingZone";

        public const string LinkCheckBase = "LinkCheck";

        public const string SyncBase = "Sync";

        public const string AutoFile = "AutoFile";

        public const string BrowserBase = "Browser";

        public const string PositionBase = "Position";

        public const string LayoutBase = "Layout";

        public const string StateBase = "State";

        /// <summary>
        /// Joins root and leaf in every key below, so changing it changes every key string at once.
        /// </summary>
        public const string PathSeperator = "/";
    }

    public class OptionPathFile
    {
        /// <summary>
        /// The key is the string value, not the constant name: editing a value changes the key that
        /// readers and writers see, while renaming the constant does not.
        /// </summary>
        public const string LinkCheckNewEnabled = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "NewEnabled";

        public const string LinkCheckNewPeriod = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "NewPeriod";
        public const string LinkCheckNewStart = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "NewStart";

        public const string LinkCheckNewEnd = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "NewEnd";

        public const string LinkCheckBackgroundEnable = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "BackgroundEnabled";
        public const string LinkCheckBackgroundLapse = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "BackgroundLapse";
        public const string LinkCheckBackgroundPeriod = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "BackgroundPeriod";

        public const string LinkCheckBackgroundStart = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "BackgroundStart";
        public const string LinkCheckBackgroundEnd = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "BackgroundEnd";

        /// <summary>
        /// Sits under the LinkCheck root, giving LinkCheck/IconDownload.
        /// </summary>
        public const string IconDownloadEnable = OptionPathRoots.LinkCheckBase + OptionPathRoots.PathSeperator + "IconDownload";

        /// <summary>
        /// Leaves repeat across roots without clashing: Sync/Enabled and Browser/Enabled are
        /// distinct keys.
        /// </summary>
        public const string SyncEnabled = OptionPathRoots.SyncBase + OptionPathRoots.PathSeperator + "Enabled";
        public const string SyncBucketName = OptionPathRoots.SyncBase + OptionPathRoots.PathSeperator + "BucketName";

        /// <summary>
        /// Constant names say Checked, but the keys are AutoFile/ChecksDocument and
        /// AutoFile/ChecksShared.
        /// </summary>
        public const string AutoFileCheckedDocument = OptionPathRoots.AutoFile + OptionPathRoots.PathSeperator + "ChecksDocument";
        public const string AutoFileCheckedShared = OptionPathRoots.AutoFile + OptionPathRoots.PathSeperator + "ChecksShared";

        public const string BrowsersEnabled = OptionPathRoots.BrowserBase + OptionPathRoots.PathSeperator + "Enabled";

        public const string BrowserDefault = OptionPathRoots.BrowserBase + OptionPathRoots.PathSeperator + "Default";
        public const string BrowserMaxOpen = OptionPathRoots.BrowserBase + OptionPathRoots.PathSeperator + "MaxOpen";
    }

    public class OptionPathApplication
    {
    }

    public class OptionPathUser
    {
        public const string LastLocation = OptionPathRoots.ApplicationBase + OptionPathRoots.PathSeperator + "LastLocation";

        public const string LastFileAutoOpen = OptionPathRoots.ApplicationBase + OptionPathRoots.PathSeperator + "LastFileAutoOpen";
        public const string LastFileOpened = OptionPathRoots.ApplicationBase + OptionPathRoots.PathSeperator + "LastFileOpened";

        /// <summary>
        /// These also sit under the Sync root, next to Sync/Enabled and Sync/BucketName from
        /// OptionPathFile, so leaves must stay distinct across both classes.
        /// </summary>
        public const string SyncUserName = OptionPathRoots.SyncBase + OptionPathRoots.PathSeperator + "UserName";
        public const string SyncRefreshToken = OptionPathRoots.SyncBase + OptionPathRoots.PathSeperator + "RefreshToken";
        public const string SyncActivated = OptionPathRoots.SyncBase + OptionPathRoots.PathSeperator + "Activated";
    }
}
