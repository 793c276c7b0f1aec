/*
 * The HTML parser's event stream and the processors that consume it are exercised here. Recorder
 * turns each callback into a short token. For a closing tag the token adds HEAD's index in the tag
 * stack and the stack's depth, so order and nesting can be checked. Other tests chain the parser
 * into a display processor that writes through HTMLCompiler, into HTMLStructure wrapping a
 * snippet, and into a document builder whose tree a content extractor walks.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Extraction;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using WelmeLio.Core.WEBEngine.Processor;
using Xunit;

namespace Linker.Tests.Web
{
    public class HtmlParserTests
    {
        /// <summary>
        /// Writes each event as a short token
        /// </summary>
        private class Recorder : IHTMLProcessor
        {
            public readonly List<string> Events = new List<string>();
            public void OnBegin(IHTMLParser p) => Events.Add("begin");
            public void OnOpenTag(IHTMLParser p, HTMLElementOpen e, bool bSingle) => Events.Add((bSingle ? "single:" : "open:") + e.Name);
            /// <summary>
            /// Text blocks that are only whitespace are skipped, so the newlines and spaces between
            /// tags add no tokens.
            /// </summary>
            public void OnTextBlock(IHTMLParser p, HTMLElementText e) { if (e.Content.Trim().Length > 0) Events.Add("text:" + e.Content.Trim()); }
            /// <summary>
            /// The token reads close:name@index/depth, where index is -1 when HEAD is not on the
            /// stack.
            /// </summary>
            public void OnCloseTag(IHTMLParser p, HTMLElementClose e) => Events.Add("close:" + e.Name + "@" + p.TagStack.IndexOf(TagID.HEAD) + "/" + p.TagStack.Count);
            public void OnDirective(IHTMLParser p, HTMLElementText e) => Events.Add("directive:" + e.Content);
            public void OnComment(IHTMLParser p, HTMLElementText e) => Events.Add("comment:" + e.Content.Trim());
            public void OnEnd(IHTMLParser p) => Events.Add("end");
        }

        [Fact]
        public void ParserHandsTagsAndTextInOrderWithTheClosedElementOnTheStack()
        {
            Recorder recorder = new Recorder();
            new HTMLParser().ProcessSource("<!DOCTYPE html><html><head><title>A &amp; B</title><link rel=icon href=/f.ico></head><body><!-- c --><p>x<br>y</p></body></html>", recorder, () => true);

            // The close tokens show the closing element is still on the stack. When title closes
            // the depth is 3 (html, head, title) with HEAD at 1. When head closes the depth is 2
            // and HEAD is still at 1. The text keeps its entity (&amp;), and link and br with no
            // closing tags come as single events.
            Assert.Equal(new[]
            {
                "begin", "directive:DOCTYPE html", "open:html", "open:head", "open:title", "text:A &amp; B", "close:title@1/3",
                "single:link", "close:head@1/2", "open:body", "comment:c", "open:p", "text:x", "single:br", "text:y",
                "close:p@-1/3", "close:body@-1/2", "close:html@-1/1", "end"
            }, recorder.Events);
        }

        [Fact]
        public void UnclosedBookmarkTagsStillGiveFolderAndLinkEvents()
        {
            Recorder recorder = new Recorder();
            new HTMLParser().ProcessSource(
                "<DL><p>\n<DT><H3>Folder</H3>\n<DL><p>\n<DT><A HREF=\"http://a.example/\">A</A>\n<DD>About A\n</DL><p>\n<DT><A HREF=\"http://c.example/\">C</A>\n</DL>",
                recorder, () => true);

            // Names come lowercased (H3 gives h3). The inner DL closes at depth 4 (outer dl, p,
            // dt, inner dl) and the outer one at depth 1. So the unclosed p, DT and DD tags inside
            // an element leave the stack before that element's close event.
            List<string> lstShape = recorder.Events.FindAll(s => s.StartsWith("open:h3") || s.StartsWith("close:h3") || s.StartsWith("open:dl") || s.StartsWith("close:dl") || s.StartsWith("open:a") || s.StartsWith("open:dd") || s.StartsWith("text:"));
            Assert.Equal(new[]
            {
                "open:dl", "open:h3", "text:Folder", "close:h3@-1/4", "open:dl", "open:a", "text:A", "open:dd", "text:About A",
                "close:dl@-1/4", "open:a", "text:C", "close:dl@-1/1"
            }, lstShape);
        }

        [Fact]
        public void StopRequestEndsTheParseButStillEnds()
        {
            Recorder recorder = new Recorder();
            int iCalls = 0;
            // The stop callback returns true twice and false on its third call. The test only
            // requires that the third paragraph's text is never reported and that "end" is still
            // the last event.
            new HTMLParser().ProcessSource("<p>1</p><p>2</p><p>3</p>", recorder, () => ++iCalls < 3);
            Assert.DoesNotContain("text:3", recorder.Events);
            Assert.Equal("end", recorder.Events[recorder.Events.Count - 1]);
        }

        [Fact]
        public void DisplayCopyDropsScriptsAndMakesAddressesAbsolute()
        {
            StringBuilder sbOutput = new StringBuilder();
            using (StringWriter writer = new StringWriter(sbOutput))
            {
                PageDisplayProcessor display = new PageDisplayProcessor(false, new HTMLCompiler(writer)) { BaseAddress = "http://a.example/dir/page.html" };
                new HTMLParser().ProcessSource("<html><head><script>evil()</script></head><body onload=\"x()\"><a href=\"next.html?a=1&amp;b=2\" onclick=\"y()\">Next</a><a href=\"javascript:z()\">Z</a><img src=\"/i.png\"></body></html>", display, () => true);
            }
            // Expected output: the script element is removed with its content and the on*
            // attributes are dropped. The javascript: href is removed, leaving a bare <a>.
            // "next.html" resolves against the page's folder and "/i.png" against the host root,
            // while &amp; stays escaped.
            Assert.Equal("<html><head></head><body><a href=\"http://a.example/dir/next.html?a=1&amp;b=2\">Next</a><a>Z</a><img src=\"http://a.example/i.png\"></body></html>", sbOutput.ToString());
        }

        [Fact]
        public void StructureJoinsSnippetsIntoOneDocument()
        {
            StringBuilder sbOutput = new StringBuilder();
            using (StringWriter writer = new StringWriter(sbOutput))
            {
                HTMLParser parser = new HTMLParser();
                PageDisplayProcessor display = new PageDisplayProcessor(true, new HTMLCompiler(writer));
                HTMLStructure structure = new HTMLStructure(display);
                // The structure is driven by hand: begin, title block, snippet, message, end. This
                // order sets the order of the blocks in the output.
                structure.OnBegin(parser);
                // The title text is escaped, so "One <1>" comes out as "One &lt;1&gt;".
                structure.AddTitleBlock(parser, "One <1>");
                display.BaseAddress = "http://a.example/";
                // Only the snippet's body content reaches the output; its own html, head and title
                // are left out of the combined document.
                parser.ProcessSnippet("<html><head><title>T</title></head><body><p><a href=\"x\">x</a></p></body></html>", structure);
                structure.AddMessage(parser, "No readable content detected");
                structure.OnEnd(parser);
            }
            Assert.Equal("<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body><h2 class=\"title\">One &lt;1&gt;</h2><p><a href=\"http://a.example/x\">x</a></p><p class=\"message\">No readable content detected</p></body></html>", sbOutput.ToString());
        }

        [Fact]
        public void ContentExtractionKeepsTheArticleAndDropsPageFurniture()
        {
            string strPage = "<html><head><title>T</title></head><body>"
                + "<div id=menu><a href=/a>Home</a> <a href=/b>News</a> <a href=/c>Contact us here</a></div>"
                + "<div id=main><h1>Story</h1><p>The first paragraph of the story is long enough to count.</p>"
                + "<p>A second paragraph, also with plenty of words in it, follows.</p><p></p><script>x()</script></div>"
                + "<div id=foot><p>Copyright</p></div></body></html>";
            HTMLDocument document = new HTMLDocument();
            HTMLDocumentBuilder builder = new HTMLDocumentBuilder(document);
            MetaContentAnalyser analyser = new MetaContentAnalyser(builder);
            // All three processors receive the same single parse. The analyser is created over the
            // builder before the parse and disposed after it.
            new HTMLParser().ProcessSource(new StringReader(strPage), new IHTMLProcessor[] { new MetaContentTagCount(), new MetaContentSize(), builder }, () => true);
            analyser.Dispose();

            StringBuilder sbContent = new StringBuilder();
            using (StringWriter writer = new StringWriter(sbContent))
            {
                HTMLNodeIterator iterator = new HTMLNodeIterator(document);
                // RemoveEmpty drops the empty paragraph, and RemoveComments drops any comments.
                ExtractorContent extractor = new ExtractorContent(new FilterCleaner(new IHTMLProcessor[] { new HTMLCompiler(writer) }) { RemoveEmpty = true, RemoveComments = true });
                extractor.OnBegin(iterator);
                // The iterator pumps the built document through the extractor. OnBegin and OnEnd
                // are called around it by hand, because no parser is involved at this stage.
                iterator.PumpProcessor(extractor, () => true);
                extractor.OnEnd(iterator);
            }
            // The menu, the footer and the script are gone; only the heading and the two
            // paragraphs of the main block remain.
            Assert.Equal("<h1>Story</h1><p>The first paragraph of the story is long enough to count.</p><p>A second paragraph, also with plenty of words in it, follows.</p>", sbContent.ToString());
        }
    }
}
