/*
 * Text import source that adds a name and an offset path to the base source.
 */
using Linker.Storage.Contract.Model;

namespace Linker.Engine.Exchange.Import.Interfaces
{
    public interface ISourceText : ISource
	{
		string Name { get; }
		string OffsetPath { get; }
	}
}
