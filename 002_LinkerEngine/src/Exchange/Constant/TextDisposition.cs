/*
 * Kinds of text content: unknown, plain text, a single text line, or HTML.
 */
namespace Linker.Engine.Exchange.Constant
{
    public enum TextDisposition
	{
		Unknown,
		Text,
		TextLine,
		HTML
	}
}
