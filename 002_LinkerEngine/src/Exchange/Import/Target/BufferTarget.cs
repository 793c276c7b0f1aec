/*
 * Collects imported links into a LinkExCollection while keeping a stack of folder names that
 * parsers move through with MoveTo, Enter and Exit. Each link added while the stack is non-empty
 * is tagged with the current path, which is the stack joined by the platform separator. That
 * joined path is cached and rebuilt only after the stack changes. Close does nothing, so the
 * collection stays usable after an import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Model;

using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;

namespace Linker.Engine.Exchange.Import.Target
{
    public class BufferTarget : IBufferTarget
    {
        private readonly LinkExCollection _linkExCollection;
        /// <summary>
        /// Folder names from outermost to innermost, each already cleaned and non-empty.
        /// </summary>
        private readonly List<string> _listFolders = new List<string>();
        /// <summary>
        /// Cached result of CompilePath; null means stale, and every change to _listFolders sets it
        /// back to null.
        /// </summary>
        private string _strFolderCurrent;
        private readonly char[] _acPathSplit = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        private readonly char[] _acTrim = new char[] { ':', ' ' };

        public BufferTarget(LinkExCollection linkExCollection)
        {
            _linkExCollection = linkExCollection;
        }

        public LinkExCollection Links
        {
            get { return _linkExCollection; }
        }

        protected bool HavePath
        {
            get
            {
                return _listFolders.Count > 0;
            }
        }

        protected int Depth
        {
            get
            {
                return _listFolders.Count;
            }
        }

        protected string CurrentPath
        {
            get
            {
                // Rebuilt on the first read after a change; reads in between reuse the same
                // string.
                return _strFolderCurrent ?? (_strFolderCurrent = CompilePath());
            }
        }

        public LinkEx AddLink(Url strURL)
        {
            // Empty URLs yield null, and so do URLs that IsAbsolute(false) rejects; ParserTextXML
            // treats null as "skipped".
            if (strURL.IsEmpty())
            {
                return null;
            }

            if (strURL.IsAbsolute(false))
            {
                LinkEx linkEx = _linkExCollection.Add(strURL.ToString());

                if (HavePath)
                {
                    // Example: after MoveTo("a") and Enter("news"), a link gets the folder "a" +
                    // separator + "news".
                    linkEx.Folders.Add(CurrentPath);
                }

                return linkEx;
            }

            return null;
        }

        public void AddLinks(LinkCollection linkCollection)
        {
            LinkEx linkEx;

            foreach (Link link in linkCollection)
            {
                // Links that fail URLHelper.IsValidURL are skipped without notice, and a link's
                // name is copied only when it has one.
                if (URLHelper.IsValidURL(link.FullURL))
                {
                    linkEx = _linkExCollection.Add(link.FullURL);

                    if (link.HaveNames)
                    {
                        linkEx.Name = link.Name;
                    }

                    if (HavePath)
                    {
                        linkEx.Folders.Add(CurrentPath);
                    }
                }
            }
        }

        public bool MoveTo(string strFolderPath)
        {
            // Returns true when the old stack was non-empty or the new path adds a name, and then
            // drops the cached path; when both are empty, nothing changes.
            bool bHavePath = _listFolders.Count > 0;

            _listFolders.Clear();

            if (AppendPath(strFolderPath) | bHavePath)
            {
                _strFolderCurrent = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds to the end of the stack. A path with separators enters several levels at once,
        /// while Exit pops only one.
        /// </summary>
        public bool Enter(string strFolderPath)
        {
            if (AppendPath(strFolderPath))
            {
                _strFolderCurrent = null;
                return true;
            }

            return false;
        }

        public bool Exit()
        {
            // Exit on an empty stack returns false and changes nothing.
            if (_listFolders.Count > 0)
            {
                _listFolders.RemoveAt(_listFolders.Count - 1);
                _strFolderCurrent = null;
                return true;
            }

            return false;
        }

        public void Close()
        {
        }

        private string CompilePath()
        {
            if (_listFolders.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            for (int intCount = 0; intCount < _listFolders.Count; intCount++)
            {
                if (intCount > 0)
                {
                    sb.Append(Path.DirectorySeparatorChar);
                }

                sb.Append(_listFolders[intCount]);
            }

            return sb.ToString();
        }

        private bool AppendPath(string strFolderPath)
        {
            if (!string.IsNullOrEmpty(strFolderPath))
            {
                // Example: "C: / Links\News" splits into "C: ", " Links" and "News", which are
                // trimmed to "C", "Links" and "News". Segments that trim to empty, as from "a//b",
                // are dropped.
                string[] astrPaths = strFolderPath.Split(_acPathSplit);
                string strName;
                int intCount = _listFolders.Count;

                for (int intI = 0; intI < astrPaths.Length; intI++)
                {
                    strName = CleanName(astrPaths[intI]);

                    if (!string.IsNullOrEmpty(strName))
                    {
                        _listFolders.Add(strName);
                    }
                }

                // True only when at least one name was added.
                return _listFolders.Count > intCount;
            }

            return false;
        }

        private string CleanName(string strPath)
        {
            // Only colons and spaces at either end are removed; any inside a name stay.
            return strPath.Trim(_acTrim);
        }
    }
}
