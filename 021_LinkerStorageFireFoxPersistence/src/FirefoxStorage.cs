using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Linker.Storage.FireFox.Persistence.Storage;
using WelmeLio.Core.IO.Bulk;
using Microsoft.Data.Sqlite;

namespace Linker.Storage.FireFox.Persistence
{
    /// <summary>
    /// Reads the bookmarks of one Firefox profile from its places.sqlite. Firefox holds the file
    /// locked while it runs, so a copy is read and deleted again on Dispose.
    /// </summary>
    public class FirefoxStorage : IDisposable
    {
        #region Members

        private bool _bDisposed;

        private readonly string _strCopyDirectory;
        private SqliteConnection _sqliteConnection;

        private readonly FirefoxLinkStorage _linkStorage;
        private readonly FirefoxFolderStorage _folderStorage;
        private readonly FirefoxTagStorage _tagStorage;
        private readonly FirefoxAttributeStorage _attributeStorage;

        #endregion

        #region Constructor

        private FirefoxStorage(SqliteConnection sqliteConnection, string strCopyDirectory)
        {
            _sqliteConnection = sqliteConnection;
            _strCopyDirectory = strCopyDirectory;

            _linkStorage = new FirefoxLinkStorage(sqliteConnection);
            _folderStorage = new FirefoxFolderStorage(sqliteConnection);
            _tagStorage = new FirefoxTagStorage(sqliteConnection);
            _attributeStorage = new FirefoxAttributeStorage(sqliteConnection);
        }

        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the connection and deletes the copy; a second call does nothing.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing && _sqliteConnection != null)
                {
                    _sqliteConnection.Dispose();
                    _sqliteConnection = null;
                }
                if (Directory.Exists(_strCopyDirectory))
                {
                    Directory.Delete(_strCopyDirectory, true);
                }
            }
            _bDisposed = true;
        }

        protected void ThrowIfDisposed()
        {
            if (_bDisposed)
                throw new ObjectDisposedException(GetType().FullName);
        }

        ~FirefoxStorage()
        {
            DisposeObject(false);
        }

        #endregion

        #region Locate

        /// <summary>
        /// The places.sqlite file of every Firefox profile of the user (Windows: Mozilla\Firefox\Profiles
        /// in the roaming application data; elsewhere ~/.mozilla/firefox).
        /// </summary>
        public static IEnumerable<string> GetLinkFiles()
        {
            DirectoryIteratorLong placesFileFinder = new DirectoryIteratorLong();
            string strLocation = OperatingSystem.IsWindows()
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox", "Profiles")
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mozilla", "firefox");
            if (Directory.Exists(strLocation))
            {
                foreach (var fileIteration in placesFileFinder.Execute(strLocation, DirectoryIteratorLong.FileType.File, "places.sqlite", true))
                {
                    yield return fileIteration.Name;
                }
            }
        }

        /// <summary>
        /// True when a Firefox profile with bookmarks exists
        /// </summary>
        public static bool HaveFirefox()
        {
            return GetLinkFiles().FirstOrDefault() != null;
        }

        #endregion

        #region Open

        /// <summary>
        /// Opens a copy of a places.sqlite file (with its write-ahead log, when there is one).
        /// </summary>
        /// <param name="strFileName">Path of places.sqlite</param>
        /// <returns>The storage, or null when the file does not exist</returns>
        public static FirefoxStorage Open(string strFileName)
        {
            if (!File.Exists(strFileName))
                return null;

            string strCopyDirectory = Path.Combine(Path.GetTempPath(), "Linker-Firefox-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strCopyDirectory);
            try
            {
                string strCopyFile = Path.Combine(strCopyDirectory, Path.GetFileName(strFileName));
                File.Copy(strFileName, strCopyFile);
                if (File.Exists(strFileName + "-wal"))
                {
                    File.Copy(strFileName + "-wal", strCopyFile + "-wal");
                }

                // Without pooling the file is released on Dispose, so the copy can be deleted.
                SqliteConnection sqliteConnection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = strCopyFile, Pooling = false }.ToString());
                sqliteConnection.Open();
                return new FirefoxStorage(sqliteConnection, strCopyDirectory);
            }
            catch
            {
                Directory.Delete(strCopyDirectory, true);
                throw;
            }
        }

        #endregion

        #region Stores

        /// <summary>
        /// Bookmarks
        /// </summary>
        public FirefoxLinkStorage Links
        {
            get
            {
                ThrowIfDisposed();
                return _linkStorage;
            }
        }

        /// <summary>
        /// Folder paths of bookmarks
        /// </summary>
        public FirefoxFolderStorage Folders
        {
            get
            {
                ThrowIfDisposed();
                return _folderStorage;
            }
        }

        /// <summary>
        /// Tags of bookmarks
        /// </summary>
        public FirefoxTagStorage Tags
        {
            get
            {
                ThrowIfDisposed();
                return _tagStorage;
            }
        }

        /// <summary>
        /// Annotations of bookmarks
        /// </summary>
        public FirefoxAttributeStorage Attributes
        {
            get
            {
                ThrowIfDisposed();
                return _attributeStorage;
            }
        }

        #endregion
    }
}
