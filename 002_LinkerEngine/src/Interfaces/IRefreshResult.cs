/*
 * Result contract that names, as DisplayElements flags, which display parts to refresh.
 */
using Linker.Engine.Constant;
using WelmeLio.Core.Text;

namespace Linker.Engine.Interfaces
{
	public interface IRefreshResult
	{
		DisplayElements Elements { get; }
	}
}
