/*
 * Reads a bookmark's annotations through the SQLite connection that FirefoxStorage opens and
 * shares with its other stores. Fetch first checks that the annotation table exists, then joins
 * each annotation row with its attribute name and returns the rows in insertion order.
 */
using System.Collections.Generic;
using Linker.Storage.FireFox.Contract.Model;
using Microsoft.Data.Sqlite;

namespace Linker.Storage.FireFox.Persistence.Storage
{
    /// <summary>
    /// Annotations of bookmarks (moz_items_annos), such as their description.
    /// </summary>
    public class FirefoxAttributeStorage
    {
        #region Members

        /// <summary>
        /// Owned by FirefoxStorage, which disposes it; this store never closes it.
        /// </summary>
        private readonly SqliteConnection _sqliteConnection;

        #endregion

        #region Constructor

        internal FirefoxAttributeStorage(SqliteConnection sqliteConnection)
        {
            _sqliteConnection = sqliteConnection;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The annotations of a bookmark, each named by the last segment of its attribute name.
        /// Profiles whose schema has no item annotations give none.
        /// </summary>
        /// <param name="lID">Bookmark ID</param>
        public IEnumerable<FirefoxAttribute> Fetch(long lID)
        {
            // Filled eagerly, so the reader and command are closed before the caller iterates.
            List<FirefoxAttribute> lstAttributes = new List<FirefoxAttribute>();
            using (SqliteCommand sqliteCommand = _sqliteConnection.CreateCommand())
            {
                sqliteCommand.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'moz_items_annos'";
                // SQLite returns count(*) as a 64-bit integer, hence the long cast; a missing
                // table gives an empty list rather than an SQL error.
                if ((long)sqliteCommand.ExecuteScalar() == 0)
                    return lstAttributes;

                // The same command is reused: the first query took no parameters, so $id is added
                // only now.
                sqliteCommand.CommandText =
                    "SELECT n.name, a.content FROM moz_items_annos a JOIN moz_anno_attributes n ON n.id = a.anno_attribute_id " +
                    "WHERE a.item_id = $id ORDER BY a.id";
                sqliteCommand.Parameters.AddWithValue("$id", lID);
                using (SqliteDataReader dataReader = sqliteCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        string strName = dataReader.GetString(0);
                        lstAttributes.Add(new FirefoxAttribute
                        {
                            Name = strName.Substring(strName.LastIndexOf('/') + 1),
                            Value = dataReader.IsDBNull(1) ? null : dataReader.GetString(1)
                        });
                    }
                }
            }
            return lstAttributes;
        }

        #endregion
    }
}
