using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Linker.Engine.Helper
{
    /// <summary>
    /// Orders entries for display by Name, then Identity, ignoring case. Unlike CompareTo it
    /// ignores Path and ShellPrefix.
    /// </summary>
    public class BrowserEntrySortComparer : IComparer<BrowserEntry>
    {
        #region Construction

        /// <summary>
        /// Create the comparer for browser
        /// </summary>
        public BrowserEntrySortComparer() { }
        #endregion Construction

        #region IComparer<BrowserEntry> Members

        /// <summary>
        /// Compare the given properties
        /// </summary>
        /// <param name="x">First item to compare</param>
        /// <param name="y">Second item in the comparison</param>
        /// <returns>Negative for less than, 0 for exact, positive for greater than</returns>
        public int Compare(BrowserEntry x, BrowserEntry y)
        {
            int intComparison = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            if (intComparison == 0)
            {
                // Identity breaks ties between entries that share a display name.
                intComparison = string.Compare(x.Identity, y.Identity, StringComparison.OrdinalIgnoreCase);
            }
            return intComparison;
        }

        #endregion IComparer<BrowserEntry> Members
    }

    /// <summary>
    /// Entry describing a chosen browser for login
    /// </summary>
    public class BrowserEntry : IComparable<BrowserEntry>, IEquatable<BrowserEntry>
    {
        #region Construction / Finalisation

        /// <summary>
        /// Initialise the entry
        /// </summary>
        public BrowserEntry()
        {
            // A new entry has empty strings rather than nulls, so the comparisons and StartsWith
            // calls below do not meet null on a default entry.
            this.Identity = string.Empty;
            this.Name = string.Empty;
            this.ShellPrefix = string.Empty;
            this.Path = string.Empty;
            this.IconPath = string.Empty;
            this.Version = string.Empty;
        }
        #endregion Construction / Finalisation

        #region Properties

        /// <summary>
        /// Generic ProgID of the application
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        /// Name of the application used to describe it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Prefix for argument path that identifies the application to use
        /// </summary>
        public string ShellPrefix { get; set; }

        /// <summary>
        /// Path to the application to use as a browser.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Path to the icon that represents the application.
        /// </summary>
        public string IconPath { get; set; }

        /// <summary>
        /// Application version available for use on system
        /// </summary>
        public string Version { get; set; }
        #endregion Properties

        #region IComparable<BrowserEntry> implementation

        /// <summary>
        /// Compares Identity, then Path, then ShellPrefix, all ignoring case. Name, IconPath and
        /// Version take no part.
        /// </summary>
        public int CompareTo(BrowserEntry other)
        {
            int intCompare = string.Compare(this.Identity, other.Identity, StringComparison.OrdinalIgnoreCase);
            if (intCompare == 0)
            {
                intCompare = string.Compare(this.Path, other.Path, StringComparison.OrdinalIgnoreCase);
                if (intCompare == 0)
                {
                    intCompare = string.Compare(this.ShellPrefix, other.ShellPrefix, StringComparison.OrdinalIgnoreCase);
                }
            }
            return intCompare;
        }

        /// <summary>
        /// List.Contains in GetBrowsers relies on this. Two entries from different registry hives
        /// with the same ProgID, path and prefix are equal, so only the first is kept.
        /// </summary>
        public bool Equals(BrowserEntry other)
        {
            return this.CompareTo(other) == 0;
        }
        #endregion IComparable<BrowserEntry> implementation
    }

    /// <summary>
    /// Helper to find browsers on the system
    /// </summary>
    public static class BrowserHelper
    {
        /// <summary>
        /// Find the matching browser, either matching {nameDefault} or a browser that is standard on the system if not named browser found.
        /// </summary>
        /// <param name="browsers">List of browsers on the system</param>
        /// <param name="namedDefault">Name of the browser to match, {Null} or empty to find standard on the system</param>
        /// <returns>Selected browser that matches the requirements, {Null} if no browser was found</returns>
        public static BrowserEntry FindNamedBrowser(List<BrowserEntry> browsers, string namedDefault)
        {
            // Check if we have a named browser, return browser base on name
            BrowserEntry browserFirst = null;
            // A partial, case-insensitive match on Identity; for example "abc" matches "XABCY".
            // Entries with an empty Identity are skipped.
            if (!string.IsNullOrEmpty(namedDefault))
            {
                browserFirst = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(browsers, (BrowserEntry br) => { return !string.IsNullOrEmpty(br.Identity); }),
                    (BrowserEntry br) => { return br.Identity.IndexOf(namedDefault, 0, StringComparison.OrdinalIgnoreCase) != -1; });
            }

            // else look for a standard browser on the shell
            if (browserFirst == null)
            {
                // When no standard path is found it is empty, and every Path starts with the empty
                // string, so the first entry is taken here.
                string standardBrowser = GetStandardBrowserPath();
                browserFirst = System.Linq.Enumerable.FirstOrDefault(browsers, (BrowserEntry br) => { return br.Path.StartsWith(standardBrowser, StringComparison.OrdinalIgnoreCase); });
            }

            // Default to the first browser
            if (browserFirst == null)
            {
                // Null only when the list is empty.
                browserFirst = System.Linq.Enumerable.FirstOrDefault(browsers);
            }

            return browserFirst;
        }

        /// <summary>
        /// Get the collection of browsers on the machine
        /// </summary>
        /// <returns>Browsers found on the system.</returns>
        public static List<BrowserEntry> GetBrowsers()
        {
            // Get the browsers available defined by the shell
            List<BrowserEntry> listBrowsers = new List<BrowserEntry>();
            // Four places are read in order: machine 32-bit view, machine, user 32-bit view, user.
            // When two entries are equal, the one read first is kept.
            foreach (var browserEntry in GetBrowsersFromStartMenu(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet"))
            {
                if (!listBrowsers.Contains(browserEntry)) { listBrowsers.Add(browserEntry); }
            }
            foreach (var browserEntry in GetBrowsersFromStartMenu(Registry.LocalMachine, @"SOFTWARE\Clients\StartMenuInternet"))
            {
                if (!listBrowsers.Contains(browserEntry)) { listBrowsers.Add(browserEntry); }
            }
            foreach (var browserEntry in GetBrowsersFromStartMenu(Registry.CurrentUser, @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet"))
            {
                if (!listBrowsers.Contains(browserEntry)) { listBrowsers.Add(browserEntry); }
            }
            foreach (var browserEntry in GetBrowsersFromStartMenu(Registry.CurrentUser, @"SOFTWARE\Clients\StartMenuInternet"))
            {
                if (!listBrowsers.Contains(browserEntry)) { listBrowsers.Add(browserEntry); }
            }

            // Special case, looking for Microsoft Edge
            BrowserEntry browserEdge = GetEdgeVersion();
            // The Edge entry is added without the duplicate check. Its Path is empty, so the
            // standard-browser step can only pick it when the standard path is empty too.
            if (browserEdge != null)
            {
                listBrowsers.Add(browserEdge);
            }

            // For simplicity and consistency sort the list.
            listBrowsers.Sort(new BrowserEntrySortComparer());
            return listBrowsers;
        }

        /// <summary>
        /// Get the standard path for a browser on the machine
        /// </summary>
        /// <returns>Path to a standard browser which can be opened with arguments</returns>
        public static string GetStandardBrowserPath()
        {
            // Empty is the result when every lookup fails or any registry access throws.
            string strPathBrowser = string.Empty;
            try
            {
                // Three lookups run in order: the user's chosen ProgID, then the HTTP class, then
                // the first browser under the user's StartMenuInternet key. Each later step runs
                // only while the path is still empty.
                string progId = GetDefaultBrowserProgId();
                if (!string.IsNullOrEmpty(progId))
                {
                    // Opened read-only. A missing key gives null, which GetKeyValue turns into
                    // empty.
                    using (RegistryKey browserKey = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command", false))
                    {
                        // When using the subkey, the value name should be null.
                        strPathBrowser = CleanBrowserPath(GetKeyValue(browserKey, null));
                    }
                }

                // If not found lets look for the default on the machine
                if (string.IsNullOrEmpty(strPathBrowser))
                {
                    using (RegistryKey browserKey = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false))
                    {
                        // When using the subkey, the value name should be null.
                        strPathBrowser = CleanBrowserPath(GetKeyValue(browserKey, null));
                    }
                }

                // if this path has not been found then check whether a browser is registered and get the open command from its
                // registry entry in the 'Start Menu' key.
                if (string.IsNullOrEmpty(strPathBrowser))
                {
                    using (RegistryKey browserList = Registry.CurrentUser.OpenSubKey(@"Software\Clients\StartMenuInternet", false))
                    {
                        string[] browserNames = browserList?.GetSubKeyNames();
                        if (browserNames?.Length > 0)
                        {
                            // Takes whichever subkey is listed first. It is not checked against
                            // the user's default.
                            using (RegistryKey browser = browserList.OpenSubKey(browserNames[0]))
                            using (RegistryKey browserKey = browser?.OpenSubKey(@"shell\open\command", false))
                            {
                                // When using the subkey, the value name should be null.
                                strPathBrowser = CleanBrowserPath(GetKeyValue(browserKey, null));
                            }
                        }
                    }
                }
            }
            catch { /* Default to empty path */ }

            return strPathBrowser;
        }

        /// <summary>
        /// A lazy iterator: the registry key stays open until the caller finishes or abandons the
        /// enumeration. Entries whose command path is not an existing file are never yielded.
        /// </summary>
        private static IEnumerable<BrowserEntry> GetBrowsersFromStartMenu(RegistryKey registryKeyRoot, string startMenuPath)
        {
            using (RegistryKey browserKeys = registryKeyRoot.OpenSubKey(startMenuPath))
            {
                string[] browserNames = browserKeys?.GetSubKeyNames();
                if (browserNames == null) { yield break; }

                for (int i = 0; i < browserNames.Length; i++)
                {
                    // The subkey name becomes Identity, which is the field FindNamedBrowser
                    // matches against.
                    var browserEntry = new BrowserEntry { Identity = browserNames[i] };
                    using (RegistryKey browserKey = browserKeys.OpenSubKey(browserNames[i]))
                    {
                        // Get the name of the browser
                        browserEntry.Name = GetKeyValue(browserKey, null);

                        using (RegistryKey browserCommandKey = browserKey?.OpenSubKey(@"shell\open\command"))
                        {
                            // Ger the path to the open command, in quotes so we strip quotes
                            browserEntry.Path = GetKeyValue(browserCommandKey, null).StripQuotes();
                        }

                        using (RegistryKey browserIconKey = browserKey?.OpenSubKey(@"DefaultIcon"))
                        {
                            // Get icon in path to the browser, in quotes so we strip quotes
                            browserEntry.IconPath = GetKeyValue(browserIconKey, null).StripQuotes();
                        }
                    }

                    // Check we have a browser on the file system
                    if (!string.IsNullOrEmpty(browserEntry.Path) && File.Exists(browserEntry.Path))
                    {
                        // Try and get the version
                        try
                        {
                            var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(browserEntry.Path);
                            browserEntry.Version = info.FileVersion;
                        }
                        catch { /* Ignore error, just do not set value */ }

                        // Files without readable version info are marked "unknown", so a yielded
                        // entry never has an empty Version.
                        if (string.IsNullOrEmpty(browserEntry.Version)) { browserEntry.Version = "unknown"; }

                        // Return browser found
                        yield return browserEntry;
                    }
                }
            }
        }

        /// <summary>
        /// Get the default application for browsing the web 
        /// </summary>
        /// <returns>Prog ID for the default application for browsing the web</returns>
        private static string GetDefaultBrowserProgId()
        {
            // Get the RegistryKey for the default browser for the machine, fall back if needed
            string progId;
            // The user's choice for the http protocol is tried first. The .htm file association is
            // the fallback.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", false))
            {
                progId = GetKeyValue(key, @"ProgId");
            }

            // if this path has not been found then look for chosen file type handler for .htm file extensions
            if (string.IsNullOrEmpty(progId))
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.htm\UserChoice", false))
                {
                    progId = GetKeyValue(key, @"ProgId");
                }
            }

            return progId;
        }

        /// <summary>
        /// Example: "C:\Prog\App.exe" -url "%1" is lower-cased and stripped of quotes, giving
        /// c:\prog\app.exe -url %1, then cut after the last ".exe", giving c:\prog\app.exe. The
        /// result is lower case, so callers must compare it ignoring case.
        /// </summary>
        private static string CleanBrowserPath(string browserPath)
        {
            if (string.IsNullOrEmpty(browserPath)) { return string.Empty; }

            // Force lower case and strip quotes 
            browserPath = browserPath.ToLower().Replace("\"", string.Empty);
            if (!string.IsNullOrEmpty(browserPath) && !browserPath.EndsWith("exe"))
            {
                browserPath = browserPath.Substring(0, (browserPath.LastIndexOf(@".exe") + 4));
            }
            return browserPath;
        }

        private static BrowserEntry GetEdgeVersion()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\SystemAppData\Microsoft.MicrosoftEdge_8wekyb3d8bbwe\Schemas"))
            {
                // GetKeyValue returns empty rather than null, so Regex.Match always receives a
                // string.
                string packageFullName = GetKeyValue(key, "PackageFullName");

                // Microsoft.MicrosoftEdge_44.18362.449.0_neutral__8wekyb3d8bbwe
                Match match = Regex.Match(packageFullName, @"(((([0-9.])\d)+){1})");

                // Without a match no Edge entry is returned. The matched text becomes Version.
                if (match.Success)
                {
                    return new BrowserEntry
                    {
                        Identity = "Edge",
                        Name = "Microsoft Edge",
                        ShellPrefix = "microsoft-edge:",
                        IconPath = @"%windir%\SystemApps\Microsoft.MicrosoftEdge_8wekyb3d8bbwe\MicrosoftEdge.exe",
                        Version = match.Value
                    };
                }
            }

            return null;
        }

        private static string GetKeyValue(RegistryKey browserKey, string name)
        {
            // A missing key or a non-string value gives empty. A null name reads the key's default
            // value.
            string value = browserKey?.GetValue(name) as string;
            if (value == null) { return string.Empty; }
            return value;
        }

        private static string StripQuotes(this string s)
        {
            // Only one pair of surrounding quotes is removed. A quoted path followed by arguments
            // does not end in a quote, so it comes back unchanged.
            if (s.EndsWith("\"") && s.StartsWith("\""))
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }
    }
}
