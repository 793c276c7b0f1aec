namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table PageLog
    /// </summary>
    public static class PageLogTable
    {
        public const string TableName = "PageLog";
        public const string PageID = "PageID";
    }
}
