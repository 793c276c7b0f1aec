/*
 * The URL helpers resolve a reference against a page, check an address and filter special links.
 */
using WelmeLio.Core.WEB.Common;
using Xunit;

namespace Linker.Tests.Web
{
    public class UrlRulesTests
    {
        /// <summary>
        /// Cases: a relative path resolves against the page's folder and a root path against the
        /// host. "//" takes the page's scheme, "../up" climbs out of dir/, and absolute and mailto:
        /// references come back unchanged.
        /// </summary>
        [Theory]
        [InlineData("http://a.example/dir/page.html", "img/x.png", "http://a.example/dir/img/x.png")]
        [InlineData("http://a.example/dir/page.html", "/root.ico", "http://a.example/root.ico")]
        [InlineData("https://a.example/dir/", "//cdn.example/i.png", "https://cdn.example/i.png")]
        [InlineData("https://a.example/dir/", "../up", "https://a.example/up")]
        [InlineData("http://a.example/", "http://b.example/abs", "http://b.example/abs")]
        [InlineData("http://a.example/", "mailto:x@y.example", "mailto:x@y.example")]
        public void ResourceReferencesResolveAgainstThePage(string strBase, string strResource, string strExpected)
        {
            // With true as the last argument a protocol-relative reference takes the page's
            // scheme. With false it takes http, as the next test shows.
            Assert.Equal(strExpected, URLHelper.MakeFullResourceURL(strBase, strResource, true));
        }

        [Fact]
        public void ProtocolRelativeReferenceTakesHttpWithoutHostScheme()
        {
            Assert.Equal("http://cdn.example/i.png", URLHelper.MakeFullResourceURL("https://a.example/", "//cdn.example/i.png", false));
        }

        [Theory]
        [InlineData("http://a.example/x", true)]
        [InlineData("https://a.example", true)]
        [InlineData("ftp://files.example/f", true)]
        [InlineData("javascript:alert(1)", false)]
        [InlineData("place:sort=8", false)]
        [InlineData("www.a.example", false)]
        [InlineData("", false)]
        public void OnlyAbsoluteWebAddressesAreValid(string strURL, bool bValid)
        {
            // Only addresses with a scheme and "://" are valid: a bare www host, javascript:,
            // place: and the empty string are not.
            Assert.Equal(bValid, URLHelper.IsValidURL(strURL));
        }

        [Theory]
        [InlineData("page.html", true)]
        [InlineData("http://a.example/", true)]
        [InlineData("#top", false)]
        [InlineData("javascript:void(0)", false)]
        [InlineData("mailto:x@y.example", false)]
        [InlineData("data:image/png;base64,AAA", false)]
        public void SpecialLinksAreFilteredOut(string strURL, bool bKept)
        {
            // True means the link is kept. Fragment-only, javascript:, mailto: and data: links are
            // dropped; relative and absolute web addresses stay.
            Assert.Equal(bKept, URLHelper.FilterSpecialLink(strURL));
        }
    }
}
