using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Linker.Storage.FireFox.Persistence.Storage
{
    /// <summary>
    /// Folder paths of bookmarks, built from the titles of the folders above them.
    /// </summary>
    public class FirefoxFolderStorage
    {
        #region Members

        private readonly SqliteConnection _sqliteConnection;

        #endregion

        #region Constructor

        internal FirefoxFolderStorage(SqliteConnection sqliteConnection)
        {
            _sqliteConnection = sqliteConnection;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Path of the folder holding a bookmark, outermost first and joined with "/", e.g.
        /// "menu/News". The unnamed root is left out.
        /// </summary>
        /// <param name="lID">Bookmark ID</param>
        public string GetPath(long lID)
        {
            List<string> lstNames = new List<string>();
            using (SqliteCommand sqliteCommand = _sqliteConnection.CreateCommand())
            {
                sqliteCommand.CommandText =
                    "WITH RECURSIVE folder_path(id, parent, title, depth) AS (" +
                    "SELECT f.id, f.parent, f.title, 0 FROM moz_bookmarks b JOIN moz_bookmarks f ON f.id = b.parent WHERE b.id = $id " +
                    "UNION ALL SELECT f.id, f.parent, f.title, folder_path.depth + 1 FROM moz_bookmarks f JOIN folder_path ON f.id = folder_path.parent) " +
                    "SELECT title FROM folder_path WHERE parent <> 0 ORDER BY depth DESC";
                sqliteCommand.Parameters.AddWithValue("$id", lID);
                using (SqliteDataReader dataReader = sqliteCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        lstNames.Add(dataReader.IsDBNull(0) ? string.Empty : dataReader.GetString(0));
                    }
                }
            }
            return string.Join("/", lstNames);
        }

        #endregion
    }
}
