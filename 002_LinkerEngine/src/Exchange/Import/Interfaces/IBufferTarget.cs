/*
 * Import buffer that collects links. Single URLs or whole link collections are added while moving
 * between folders with MoveTo, Enter and Exit, and Close ends the buffer.
 */
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;

namespace Linker.Engine.Exchange.Import.Interfaces
{
	public interface IBufferTarget
	{
		LinkExCollection Links { get; }
		LinkEx AddLink(Url strURL);
		void AddLinks(LinkCollection linkCollection);
		bool MoveTo(string strFolderPath);
		bool Enter(string strFolder);
		bool Exit();
		void Close();
	}
}
