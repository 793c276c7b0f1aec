/*
 * Names of the TagPage table, whose rows pair a TagID with a PageID, and of its columns, kept as
 * constants so SQL text can use them instead of literal strings.
 */
namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table TagPage
    /// </summary>
    public static class TagPageTable
    {
        public const string TableName = "TagPage";
        public const string TagID = "TagID";
        public const string PageID = "PageID";
        public const string DateModified = "DateModified";
        public const string DateDeleted = "DateDeleted";
        public const string ClientVersion = "ClientVersion";
    }
}
