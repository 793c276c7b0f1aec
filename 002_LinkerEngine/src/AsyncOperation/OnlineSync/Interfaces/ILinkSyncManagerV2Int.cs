/*
 * Extends the internal sync manager contract with a bucket path string.
 */
namespace Linker.Engine.AsyncOperation.OnlineSync.Interfaces
{
    interface ILinkSyncManagerV2Int : ILinkSyncManagerInt
    {
		string BucketPath { get; }
	}
}
