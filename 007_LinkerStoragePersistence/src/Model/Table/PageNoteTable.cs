namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table PageNote
    /// </summary>
    public static class PageNoteTable
    {
        public const string TableName = "PageNote";
        public const string PageID = "PageID";
        public const string Note = "Note";
        public const string DateModified = "DateModified";
        public const string ClientVersion = "ClientVersion";
    }
}
