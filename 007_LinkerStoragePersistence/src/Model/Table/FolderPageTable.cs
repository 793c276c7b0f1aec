/*
 * Column names for SQL text on table FolderPage, which ties a page to a folder, with its
 * soft-delete and sync version columns.
 */
namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table FolderPage
    /// </summary>
    public static class FolderPageTable
    {
        public const string TableName = "FolderPage";
        public const string FolderID = "FolderID";
        public const string PageID = "PageID";
        public const string DateModified = "DateModified";
        public const string DateDeleted = "DateDeleted";
        public const string ClientVersion = "ClientVersion";
    }
}
