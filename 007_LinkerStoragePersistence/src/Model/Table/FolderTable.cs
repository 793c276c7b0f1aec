/*
 * Names of the Folder table and of its columns, kept as constants so SQL text can use them instead
 * of literal strings.
 */
namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table Folder
    /// </summary>
    public static class FolderTable
    {
        public const string TableName = "Folder";
        public const string ID = "ID";
        public const string ParentID = "ParentID";
        public const string DateModified = "DateModified";
        public const string DateDeleted = "DateDeleted";
        /// <summary>
        /// Above zero while a row's change waits for push; completing a push sets it back to 0.
        /// </summary>
        public const string ClientVersion = "ClientVersion";
    }
}
