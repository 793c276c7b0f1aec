namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Values of CheckLock.LockEntity: what kind of row LockID names
    /// </summary>
    public static class CheckLockConstant
    {
        /// <summary>
        /// LockID is a Page.ID being checked online
        /// </summary>
        public const string Page = "P";
    }
}
