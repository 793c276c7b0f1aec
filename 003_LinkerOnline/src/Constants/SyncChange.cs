/*
 * Kind of change a sync delta carries: an update or a deletion.
 */
namespace Linker.Online.Constants
{
    public enum SyncChange
    {
        Update = 0,
        Delete,
    }
}
