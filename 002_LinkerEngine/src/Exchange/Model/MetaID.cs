/*
 * Identifiers for metadata fields on exchanged links, with Unknown for any other field.
 */
namespace Linker.Engine.Exchange.Model
{
	public enum MetaID
    {
		Source,
		SiteDescription,
		SiteRating,
		PageDescription,
		PageRating,
		PageExpires,
		PageLastClick,
		PageNote,
		PageContent,
		Unknown
	}
}
