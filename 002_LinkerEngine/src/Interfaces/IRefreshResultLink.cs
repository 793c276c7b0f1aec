/*
 * Refresh result that also carries the IDs of the links the refresh concerns.
 */
using Linker.Engine.Constant;
using Linker.Storage.Contract.Interface.Common;
using WelmeLio.Core.Text;

namespace Linker.Engine.Interfaces
{
	public interface IRefreshResultLink
	{
		DisplayElements Elements { get; }
		ILinkID[] LinkUrls { get; }
	}
}
