namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table Tag
    /// </summary>
    public static class TagTable
    {
        public const string TableName = "Tag";
        public const string ID = "ID";
        public const string DateDeleted = "DateDeleted";
    }
}
