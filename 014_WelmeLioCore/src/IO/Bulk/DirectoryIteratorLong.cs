namespace WelmeLio.Core.IO.Bulk
{
    /// <summary>
    /// Directory iterator for trees whose paths may pass the old 260 character limit; the runtime
    /// reads long paths itself, so this walks the tree as DirectoryIterator does
    /// </summary>
    public class DirectoryIteratorLong : DirectoryIterator
    {
    }
}
