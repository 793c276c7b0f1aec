/*
 * Holds optional server version bounds and a check value, plus a count that is not optional.
 */
namespace Linker.Storage.Contract.Model.Sync.Version
{
	public class VersionSync
	{
		public ulong? MinServerVersion { get; set; }
		
		public ulong? CheckServerVersion { get; set; }
		
		public ulong CountServerVersion { get; set; }
		
		public ulong? MaxServerVersion { get; set; }
	}
}
