namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table PageOnline
    /// </summary>
    public static class PageOnlineTable
    {
        public const string TableName = "PageOnline";
        public const string PageID = "PageID";
    }
}
