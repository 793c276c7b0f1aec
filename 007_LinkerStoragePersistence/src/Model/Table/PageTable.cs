namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table Page
    /// </summary>
    public static class PageTable
    {
        public const string TableName = "Page";
        public const string ID = "ID";
        public const string SiteID = "SiteID";
        public const string DateDeleted = "DateDeleted";
    }
}
