/*
 * Declares the two page change kinds, added or updated, and the handler signature for page update
 * events.
 */
using Linker.Storage.Contract.Interface.Common;

namespace Linker.Engine.AsyncOperation.SiteScan.Events
{
	public enum ChangeType
	{
		Added,
		Updated
	}

	public delegate void PageUpdateEventHandler(object sender, PageUpdateEventArgs e);
}
