/*
 * Reads the bookmarks of an open places.sqlite connection into FirefoxLink objects with one query
 * that joins moz_bookmarks to moz_places. The connection is shared with the other stores, and
 * FirefoxStorage opens and disposes it.
 */
using System.Collections.Generic;
using Linker.Storage.FireFox.Contract.Model;
using Microsoft.Data.Sqlite;

namespace Linker.Storage.FireFox.Persistence.Storage
{
    /// <summary>
    /// The bookmarks of places.sqlite (moz_bookmarks of type 1 joined to moz_places). The entries
    /// Firefox keeps below the tag folders only mark tags and are not links.
    /// </summary>
    public class FirefoxLinkStorage
    {
        #region Members

        private readonly SqliteConnection _sqliteConnection;

        #endregion

        #region Constructor

        internal FirefoxLinkStorage(SqliteConnection sqliteConnection)
        {
            _sqliteConnection = sqliteConnection;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every bookmark, in the order they were made.
        /// </summary>
        public IEnumerable<FirefoxLink> FetchAll()
        {
            List<FirefoxLink> lstLinks = new List<FirefoxLink>();
            using (SqliteCommand sqliteCommand = _sqliteConnection.CreateCommand())
            {
                // The subquery finds the folders directly below the folder whose guid is
                // 'tags________'. Entries inside those folders are tag markers, so a tagged
                // address is returned once, from its real bookmark.
                sqliteCommand.CommandText =
                    "SELECT b.id, p.url, b.title FROM moz_bookmarks b JOIN moz_places p ON p.id = b.fk " +
                    "WHERE b.type = 1 AND b.parent NOT IN (SELECT t.id FROM moz_bookmarks t JOIN moz_bookmarks r ON r.id = t.parent WHERE r.guid = 'tags________') " +
                    "ORDER BY b.id";
                using (SqliteDataReader dataReader = sqliteCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // URL and Title can be NULL in the table. They come back as null, because
                        // GetString would throw on them.
                        lstLinks.Add(new FirefoxLink
                        {
                            ID = dataReader.GetInt64(0),
                            URL = dataReader.IsDBNull(1) ? null : dataReader.GetString(1),
                            Title = dataReader.IsDBNull(2) ? null : dataReader.GetString(2)
                        });
                    }
                }
            }
            // The list is filled before the reader and command are disposed, so callers can
            // enumerate it later and more than once.
            return lstLinks;
        }

        #endregion
    }
}
