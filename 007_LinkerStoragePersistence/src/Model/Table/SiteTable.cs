namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table Site
    /// </summary>
    public static class SiteTable
    {
        public const string TableName = "Site";
        public const string ID = "ID";
    }
}
