/*
 * Reads bookmarks from a Chrome bookmark file into a buffer target. Process opens the file, walks
 * the bookmark bar, other and synced roots, and disposes the storage in a finally block even when
 * the walk throws. Each root is walked recursively, and every valid bookmark URL becomes a
 * buffered link whose folder is the chain of names leading to it.
 */
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Storage.Chrome.Persistence;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Location;

namespace Linker.Engine.Exchange.Import.Source
{
    public class SourceChrome 
        : ISource
    {
        private readonly IBufferTarget _bufferTarget;
        private readonly string _strFilePath;

        private ChromeStorage _chromeStorage;
        private readonly HTMLTextDecoder _htmlTextDecoder = new HTMLTextDecoder();

        public SourceChrome(IBufferTarget bufferTarget, string filePath)
        {
            _bufferTarget = bufferTarget;
            _strFilePath = filePath;
        }

        public void Process(IMonitor monitor)
        {
            try
            {
                OnStartImport(monitor);
                OnProcess(monitor);
            } finally {
                OnFinishedImport(monitor);
            }
        }

        protected internal virtual void OnStartImport(IMonitor monitor)
        {
            _chromeStorage = ChromeStorage.Open(_strFilePath);
        }

        protected internal virtual void OnProcess(IMonitor monitor)
        {
            // If Open yields no storage, nothing is imported.
            if (_chromeStorage == null)
                return;

            IterateHolder(monitor, "Bookmarks bar", _chromeStorage.Links.roots.bookmark_bar);
            IterateHolder(monitor, "Other bookmarks", _chromeStorage.Links.roots.other);
            IterateHolder(monitor, "Synced bookmarks", _chromeStorage.Links.roots.synced);
        }

        protected internal virtual void OnFinishedImport(IMonitor monitor)
        {
            if (_chromeStorage != null)
            {
                _chromeStorage.Dispose();
                _chromeStorage = null;
            }
        }

        protected internal virtual void IterateHolder(IMonitor monitor, string strPath, Storage.Chrome.Contract.Model.Common.BookmarkHolder bookmarkHolder)
        {
            Url imageUrl;
            foreach (Storage.Chrome.Contract.Model.Bookmark cBookmark in bookmarkHolder.children)
            {
                // An entry counts as a link only when it has a non-empty URL, is not typed folder
                // and passes URLHelper.IsValidURL. Its children are walked either way.
                if (!string.IsNullOrEmpty(cBookmark.url) && cBookmark.type != "folder" && URLHelper.IsValidURL(cBookmark.url))
                {
                    imageUrl = new Url(cBookmark.url, "http");

                    // Process the link
                    var linkEx = _bufferTarget.AddLink(imageUrl);
                    // The decoded name then goes through the Name setter, which cleans it further.
                    linkEx.Name = _htmlTextDecoder.Decode(cBookmark.name);
                    linkEx.Folders.Add(strPath);
                }

                if (cBookmark.children != null && cBookmark.children.Count > 0)
                {
                    // A child path joins the parent path and this entry's name with the platform
                    // separator. For example, "Bookmarks bar" and "News" give Bookmarks bar\News
                    // on Windows. The monitor is passed along but never checked.
                    string strFolderPath = !string.IsNullOrEmpty(strPath) ? $"{strPath}{System.IO.Path.DirectorySeparatorChar}{cBookmark.name}" : cBookmark.name;

                    IterateHolder(monitor, strFolderPath, cBookmark);
                }
            }
        }


    }
}
