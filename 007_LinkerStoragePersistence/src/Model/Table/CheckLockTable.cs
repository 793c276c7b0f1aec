namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Table and column names of table CheckLock
    /// </summary>
    public static class CheckLockTable
    {
        public const string TableName = "CheckLock";
        public const string LockEntity = "LockEntity";
        public const string LockID = "LockID";
    }
}
