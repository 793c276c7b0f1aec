namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table OnlineMeta
    /// </summary>
    public static class OnlineMetaTable
    {
        public const string TableName = "OnlineMeta";
        public const string PageID = "PageID";
    }
}
