/*
 * The XML parser's tag stack and entity handling are checked, as is the text parser that finds
 * addresses in free text or reads one per line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.Parsing;
using WelmeLio.Core.WEB.Text.Parser;
using Xunit;

namespace Linker.Tests.Web
{
    public class XmlAndTextTests
    {
        private class Recorder : IXMLProcessor
        {
            public readonly List<string> Events = new List<string>();
            public void OnBegin(IXMLParser p) { }
            /// <summary>
            /// The lookup with "TYPE" finds the lowercase type attribute, and an element without it
            /// shows nothing after the colon, as in "open:root:".
            /// </summary>
            public void OnOpenTag(IXMLParser p, XMLElementOpen e, bool bSingle) => Events.Add("open:" + e.Name + ":" + e.ParsedParamters["TYPE"]);
            public void OnTextBlock(IXMLParser p, XMLElementText e) => Events.Add("text:" + e.Content);
            public void OnCloseTag(IXMLParser p, XMLElementClose e)
            {
                // Index 0 is the element being closed; the search from 1 finds the enclosing node
                int iNode = p.TagStack.IndexOf(1, el => el.Name == "node");
                // When tit closes the stack holds tit, node(folder) and root, so the search gives
                // "folder". The inner node's close skips itself and finds the outer folder. The
                // outer node's close finds no node and gives "-".
                Events.Add("close:" + e.Name + ":" + (iNode < 0 ? "-" : ((XMLElementOpen)p.TagStack[iNode]).ParsedParamters["type"]));
            }
            public void OnDirective(IXMLParser p, XMLElementText e) { }
            public void OnComment(IXMLParser p, XMLElementText e) { }
            public void OnEnd(IXMLParser p) => Events.Add("end");
        }

        [Fact]
        public void XmlTagStackRunsFromTheInnermostElement()
        {
            Recorder recorder = new Recorder();
            // Unlike the HTML parser, entities are decoded ("F & G"). The whitespace between
            // elements adds no text events, even though this recorder records every text block.
            new XMLParser().ProcessSource(new StringReader("<?xml version=\"1.0\"?>\n<root>\n  <node type=\"folder\"><tit>F &amp; G</tit>\n    <node type=\"link\"><url>http://a.example/</url></node>\n  </node>\n</root>"), recorder, () => true);

            Assert.Equal(new[]
            {
                "open:root:", "open:node:folder", "open:tit:", "text:F & G", "close:tit:folder", "open:node:link", "open:url:",
                "text:http://a.example/", "close:url:link", "close:node:folder", "close:node:-", "close:root:-", "end"
            }, recorder.Events);
        }

        [Fact]
        public void AddressesAreFoundInFreeText()
        {
            string strText = "See http://a.example/page?x=1, and (www.b.example/path).\nAlso ftp://files.example/f.zip!\nnothing here";
            // Trailing ",", ")", "." and "!" are not part of an address, and a www host with no
            // scheme is still found. The last line, with no address, gives nothing.
            List<string> lstFound = new TextUrlParser(false).ProcessSource(new StringReader(strText), () => true).ToList();
            Assert.Equal(new[] { "http://a.example/page?x=1", "www.b.example/path", "ftp://files.example/f.zip" }, lstFound);

            // With true each line is taken whole, trimmed, and empty lines are skipped.
            List<string> lstLines = new TextUrlParser(true).ProcessSource(new StringReader(" a.example/x \n\n b "), () => true).ToList();
            Assert.Equal(new[] { "a.example/x", "b" }, lstLines);
        }
    }
}
