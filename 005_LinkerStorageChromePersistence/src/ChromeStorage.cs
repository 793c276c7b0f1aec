/*
 * Finds the bookmark files of Chromium-family browsers under the local application data folder and
 * loads one into a disposable wrapper. GetLinkFiles picks a vendor-specific "User Data" folder
 * from the browser class and yields each file named "Bookmarks" that the directory iterator
 * reports there. HaveChrome only asks for the first such file. Open decodes a file's JSON into a
 * BookmarkStore and wraps it, and Links returns that store until Dispose clears it.
 */
using WelmeLio.Core.IO.Bulk;
using WelmeLio.Core.Text.Serialisation.JSON;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Linker.Storage.Chrome.Contract.Constants;
using Linker.Storage.Chrome.Contract.Model;

// https://stackoverflow.com/questions/56899294/is-there-a-link-to-the-root-of-my-microsoft-edge-chromium-bookmarks

namespace Linker.Storage.Chrome.Persistence
{
    public class ChromeStorage
    {
        /// <summary>
        /// Set by the first DisposeObject call, whether it comes from Dispose or the finalizer;
        /// Links checks it before returning the store.
        /// </summary>
        private bool _bDisposed;

        private BookmarkStore _bookmarkContainer;

        /// <summary>
        /// Private, so instances come only from Open, after a successful decode.
        /// </summary>
        private ChromeStorage(BookmarkStore bookmarkContainer)
        {
            _bookmarkContainer = bookmarkContainer;
        }

        #region IDisposable Support
        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path drops the store reference, while the finalizer path just
        /// marks the instance disposed; repeat calls change nothing further.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if(!_bDisposed)
            {
                if(bDisposing)
                {
                    _bookmarkContainer = null;
                }
            }
            _bDisposed = true;
        }

        protected bool Disposed => _bDisposed;
        protected void ThrowIfDisposed()
        {
            if(_bDisposed)
                throw new ObjectDisposedException(GetType().FullName);
        }

        ~ChromeStorage()
        {
            DisposeObject(false);
        }
        #endregion

        /// <summary>
        /// Get link files for a type of browser
        /// </summary>
        /// <param name="browserClass">What type of browser to look for link files</param>
        /// <returns>Collection of file paths</returns>
        public static IEnumerable<string> GetLinkFiles(BrowserClass browserClass)
        {
            DirectoryIteratorLong textFileFinder = new DirectoryIteratorLong();
            string strLinksLocation;
            // Any class other than Brave or Edge uses the Google Chrome folder.
            switch(browserClass)
            {
                case BrowserClass.Brave:
                    strLinksLocation = Path.Combine("BraveSoftware", "Brave-Browser", "User Data");
                    break;
                case BrowserClass.Edge:
                    strLinksLocation = Path.Combine("Microsoft", "Edge", "User Data");
                    break;
                default:
                    strLinksLocation = Path.Combine("Google", "Chrome", "User Data");
                    break;
            }

            // For Edge, the search root becomes the local application data folder, then Microsoft,
            // Edge and User Data.
            string strLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + strLinksLocation;
            // A browser that isn't installed yields an empty sequence instead of throwing.
            if(Directory.Exists(strLocation))
            {
                foreach(var fileIteration in textFileFinder.Execute(strLocation, DirectoryIteratorLong.FileType.File, "Bookmarks", true))
                {
                    yield return fileIteration.Name;
                }
            }
        }

        /// <summary>
        /// Have Chrome
        /// </summary>
        /// <returns>True/False</returns>
        public static bool HaveChrome(BrowserClass browserClass)
        {
            // The sequence is lazy, so this stops at the first match instead of walking every
            // folder; it is false when the folder is missing.
            return GetLinkFiles(browserClass).FirstOrDefault() != null;
        }


        /// <summary>
        /// Open
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public static ChromeStorage Open(string strFileName)
        {
            // Is there a file?
            if(!File.Exists(strFileName))
                return null;

            // Read the file and de-serialise it
            BookmarkStore bookmarkStore;
            // The reader is closed as soon as decoding ends, so the wrapper holds only the decoded
            // object and not the file.
            using (TextReader tr = new StreamReader(strFileName))
            {
                bookmarkStore = JSON.DecodeFrom<BookmarkStore>(tr);
            }

            // Create
            return new ChromeStorage(bookmarkStore);
        }

        /// <summary>
        /// Bookmark store
        /// </summary>
        public BookmarkStore Links
        {
            get
            {
                // After Dispose this throws ObjectDisposedException instead of returning the
                // cleared null reference.
                ThrowIfDisposed();
                return _bookmarkContainer;
            }
        }

    }
}
