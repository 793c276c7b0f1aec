/*
 * Bit flags naming parts of the display. They combine with bitwise OR, so one value can mark
 * several parts at once, and the composite values at the end group common sets.
 */
using System;

namespace Linker.Engine.Constant
{
	/// <summary>
	/// The ulong base type lets the flags reach 0x800000000000, which is bit 47 and beyond the
	/// range of the default int base.
	/// </summary>
	[Flags]
	public enum DisplayElements : ulong
	{
		/// <summary>
		/// Zero means no parts; HasFlag(None) is true for any value, so test for None by equality.
		/// </summary>
		None =			0x00000000,

		Sync =			0x00000001,

		Folders	=		0x00000001,
		Tags =			0x00000002,
		LinkList =		0x00000004,
		LinkView =		0x00000008,
		LinkTags =		0x00000010,
		LinkNotes =		0x00000020,
		LinkContent =	0x00000040,
		AutoFilers =	0x00000080,
		ConstructTags =	0x00000100,
		ConstructLinks=	0x00000200,
		ConstructLinkTags = 0x00000400,

		// Parts of the program's display
		AutoFile_Any =	0x000000000800,
		AutoFile_Styles =	0x000000001000,
		BrowserLinkList =	0x000000002000,
		CheckMarks =		0x000000004000,
		Count =		0x000000008000,
		Current =		0x000000010000,
		DescriptiveTitle =	0x000000020000,
		Details =		0x000000040000,
		Favourite =		0x000000080000,
		FilterLabel =		0x000000100000,
		Housekeeping =	0x000000200000,
		LinkChanged =		0x000000400000,
		LinkCheck =		0x000000800000,
		LinkIncludedTags =	0x000001000000,
		LinkNamedTags =	0x000002000000,
		LinkSave =		0x000004000000,
		LinkSync =		0x000008000000,
		LinksCount =		0x000010000000,
		Locked =		0x000020000000,
		Log =		0x000040000000,
		PanelDetail =		0x000080000000,
		Reload =		0x000100000000,
		ResetToDefaults =	0x000200000000,
		ScrollPosition =	0x000400000000,
		SearchText =		0x000800000000,
		SelectedTab =		0x001000000000,
		SourceSelection =	0x002000000000,
		Sources =		0x004000000000,
		StatusBar =		0x008000000000,
		SubFolders =		0x010000000000,
		TabContent =		0x020000000000,
		TabPage =		0x040000000000,
		Tag =		0x080000000000,
		TagList =		0x100000000000,
		TagsDefinitions =	0x200000000000,
		URL =		0x400000000000,
		ViewOutput =		0x800000000000,

		/// <summary>
		/// Display is 0x1 | 0x2 | 0x4 = 0x7, and Links shares LinkList with it. All is therefore
		/// 0x7 | 0x7C = 0x7F, which covers only the low seven bits and not AutoFilers or any later
		/// flag.
		/// </summary>
		Display =		Folders | Tags | LinkList,
		Panel =			LinkView | LinkTags | LinkNotes | LinkContent,
		Links =			LinkList | LinkView | LinkTags | LinkNotes | LinkContent,
		All =			Display | Links,
	}
}
