/*
 * Read contract for export. It builds a LinkEx from either a link ID or a LinkEdit, with flags
 * choosing whether folders, tags and notes are included, and it can fetch a link's tags, folders,
 * note or content alone.
 */
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.WEB.Location;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using System.Collections.Generic;

namespace Linker.Engine.Exchange.Export.Interfaces
{
	public interface IExtractSource
	{
		LinkEx GetLinkEx(ILinkID linkID, bool includeFolders, bool includeTags, bool includeNotes);
		LinkEx GetLinkEx(LinkEdit linkEdit, bool includeFolders, bool includeTags, bool includeNotes);
		IEnumerable<string> GetTags(ILinkID linkEdit);
		IEnumerable<string> GetFolders(ILinkID linkEdit);
		string GetNote(ILinkID linkEdit);
		string GetContent(ILinkID linkEdit);
	}
}
