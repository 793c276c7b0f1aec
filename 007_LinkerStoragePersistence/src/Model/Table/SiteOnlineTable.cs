namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table SiteOnline
    /// </summary>
    public static class SiteOnlineTable
    {
        public const string TableName = "SiteOnline";
        public const string SiteID = "SiteID";
        public const string IconPath = "IconPath";
    }
}
