/*
 * Flag set of the link parts a rule can examine; values combine bitwise, so Title | URL is
 * 0b00011, and None is 0.
 */
using System;

namespace Linker.Engine.AutoFile.Rules.Constants
{
	[Flags]
	public enum LinkElement
	{
		None =			0b00000,
		Title =			0b00001,
		URL =			0b00010,
		Description =	0b00100,
		Content =		0b01000
	}
}
