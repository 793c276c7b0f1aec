namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table OnlineContent
    /// </summary>
    public static class OnlineContentTable
    {
        public const string TableName = "OnlineContent";
        public const string PageID = "PageID";
    }
}
