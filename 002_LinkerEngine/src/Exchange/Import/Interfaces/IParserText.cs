/*
 * Text parser contract that reads a TextReader for a given text source, takes a monitor, and
 * writes into its buffer target.
 */
using Linker.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using System.IO;

namespace Linker.Engine.Exchange.Import.Interfaces
{
	public interface IParserText
	{
		IBufferTarget Target { get; }

		void ParseText(IMonitor monitor, ISourceText sourceText, TextReader textReader);
		void Close();
	}
}
