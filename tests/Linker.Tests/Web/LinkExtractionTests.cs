/*
 * The link extractor resolves, filters, de-duplicates and names the links found while parsing one
 * page.
 */
using System.Linq;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using Xunit;

namespace Linker.Tests.Web
{
    public class LinkExtractionTests
    {
        [Fact]
        public void LinksOfAPageAreResolvedFilteredAndNamed()
        {
            ResourceExtractorLink extractor = new ResourceExtractorLink(null, true, URLHelper.FilterSpecialLink) { BaseAddress = "http://a.example/dir/index.html" };
            new HTMLParser().ProcessSource(
                "<p><a href=\"one.html\">One <b>page</b></a> <a href=\"#top\">Top</a> <a href=\"javascript:x()\">X</a>"
                + " <a href=\"mailto:m@a.example\">Mail</a> <a href=\"//b.example/two?a=1&amp;b=2#part\">Two</a> <a href=\"one.html\">Again</a></p>"
                + "<base href=\"http://c.example/base/\"><a href=\"three\">Three</a>",
                extractor, () => true);

            Assert.True(extractor.HaveLinks);
            // Fragment-only, javascript: and mailto: links are filtered out, and the repeated
            // one.html is kept once. The protocol-relative link takes http from the page, and
            // &amp; is decoded. The base element changes the base only for links that come after
            // it.
            Assert.Equal(new[] { "http://a.example/dir/one.html", "http://b.example/two?a=1&b=2#part", "http://c.example/base/three" }, extractor.Links.Select(l => l.FullURL));
            // A name joins the text of nested tags ("One page"). A duplicate link keeps the first
            // name, not "Again".
            Assert.Equal(new[] { "One page", "Two", "Three" }, extractor.Links.Select(l => l.Name));
            // PageURL is FullURL without its fragment.
            Assert.Equal("http://b.example/two?a=1&b=2", extractor.Links.ElementAt(1).PageURL);

            // ResetLinks clears the collected links, so HaveLinks turns false.
            extractor.ResetLinks();
            Assert.False(extractor.HaveLinks);
        }
    }
}
