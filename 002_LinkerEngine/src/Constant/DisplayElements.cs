using System;

namespace Linker.Engine.Constant
{
	/// <summary>
	/// Bit flags for the parts of the display to refresh; combine them with |.
	/// </summary>
	[Flags]
	public enum DisplayElements : uint
	{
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

		/// <summary>
		/// Display = 0x007, Panel = 0x078, Links = 0x07C, All = 0x07F; AutoFilers and the Construct
		/// flags are not included in All.
		/// </summary>
		Display =		Folders | Tags | LinkList,
		Panel =			LinkView | LinkTags | LinkNotes | LinkContent,
		Links =			LinkList | LinkView | LinkTags | LinkNotes | LinkContent,
		All =			Display | Links,
	}
}
