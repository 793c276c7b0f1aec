namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table OnlineIcon
    /// </summary>
    public static class OnlineIconTable
    {
        public const string TableName = "OnlineIcon";
        public const string IconPath = "IconPath";
    }
}
