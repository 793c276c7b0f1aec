using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Linker.Storage.FireFox.Persistence.Storage
{
    /// <summary>
    /// Tags of bookmarks. Firefox keeps each tag as a folder below the tags root, holding one entry
    /// per tagged address.
    /// </summary>
    public class FirefoxTagStorage
    {
        #region Members

        private readonly SqliteConnection _sqliteConnection;

        #endregion

        #region Constructor

        internal FirefoxTagStorage(SqliteConnection sqliteConnection)
        {
            _sqliteConnection = sqliteConnection;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Names of the tags on the address of a bookmark.
        /// </summary>
        /// <param name="lID">Bookmark ID</param>
        public IEnumerable<string> FetchNames(long lID)
        {
            List<string> lstNames = new List<string>();
            using (SqliteCommand sqliteCommand = _sqliteConnection.CreateCommand())
            {
                sqliteCommand.CommandText =
                    "SELECT DISTINCT t.title FROM moz_bookmarks b " +
                    "JOIN moz_bookmarks e ON e.fk = b.fk AND e.type = 1 " +
                    "JOIN moz_bookmarks t ON t.id = e.parent " +
                    "JOIN moz_bookmarks r ON r.id = t.parent AND r.guid = 'tags________' " +
                    "WHERE b.id = $id ORDER BY t.title";
                sqliteCommand.Parameters.AddWithValue("$id", lID);
                using (SqliteDataReader dataReader = sqliteCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(0))
                            lstNames.Add(dataReader.GetString(0));
                    }
                }
            }
            return lstNames;
        }

        #endregion
    }
}
