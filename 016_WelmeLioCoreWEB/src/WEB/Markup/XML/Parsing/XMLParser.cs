/*
 * Reads an XML document node by node with System.Xml.XmlReader and turns each node into a call on
 * one IXMLProcessor. It also keeps a tag stack of open non-empty elements. ProcessSource sets up
 * the reader, sends OnBegin, loops over the nodes through ProcessNode, and sends OnEnd in a
 * finally block. ProcessNode pushes an element before its OnOpenTag and pops it only after
 * OnCloseTag, so the element is on the stack during both calls. Node types missing from its switch
 * are ignored.
 */
using System;
using System.IO;
using System.Xml;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;

namespace WelmeLio.Core.WEB.Markup.XML.Parsing
{
    /// <summary>
    /// Reads XML (System.Xml.XmlReader) and hands its tags, text, comments and directives to a
    /// processor in document order; blank text between tags is not reported
    /// </summary>
    public class XMLParser : IXMLParser
    {
        #region Fields

        /// <summary>
        /// Every parse on this instance uses this same stack; it is cleared at the start and at the
        /// end of each parse.
        /// </summary>
        private readonly XMLTagStack _tagStack = new XMLTagStack();

        #endregion

        #region Properties

        public XMLTagStack TagStack
        {
            get { return _tagStack; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Parses a whole document: OnBegin, the events, then OnEnd. funcKeepGoing is asked before
        /// each node; false stops the parse (OnEnd still runs).
        /// </summary>
        public void ProcessSource(TextReader textReader, IXMLProcessor xmlProcessor, Func<bool> funcKeepGoing)
        {
            // DTDs are skipped and no external resource is resolved. With CheckCharacters off,
            // characters outside the legal XML range do not fail the read.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Ignore,
                IgnoreWhitespace = true,
                CheckCharacters = false,
                XmlResolver = null
            };
            _tagStack.Clear();
            // OnBegin comes before the reader is created, so the processor is begun even when
            // creation or the first read fails.
            xmlProcessor.OnBegin(this);
            try
            {
                using (XmlReader reader = XmlReader.Create(textReader, settings))
                {
                    // A null funcKeepGoing means parse to the end. It is asked before each Read,
                    // so false stops the loop before the next node is read.
                    while ((funcKeepGoing == null || funcKeepGoing()) && reader.Read())
                    {
                        ProcessNode(reader, xmlProcessor);
                    }
                }
            }
            finally
            {
                // This also runs when the reader throws on malformed XML; the exception still goes
                // on to the caller after OnEnd.
                xmlProcessor.OnEnd(this);
                _tagStack.Clear();
            }
        }

        #endregion

        #region Implementation

        private void ProcessNode(XmlReader reader, IXMLProcessor xmlProcessor)
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    {
                        string strName = reader.Name;
                        // This is read before moving to the attributes, because on an attribute
                        // node IsEmptyElement no longer describes the element.
                        bool bSingle = reader.IsEmptyElement;
                        ParameterBag bagParameters = new ParameterBag();
                        if (reader.MoveToFirstAttribute())
                        {
                            do
                            {
                                bagParameters[reader.Name] = reader.Value;
                            }
                            while (reader.MoveToNextAttribute());
                            // Puts the reader back on the element, so the next Read moves past the
                            // element and not from an attribute.
                            reader.MoveToElement();
                        }
                        XMLElementOpen elementOpen = new XMLElementOpen(strName, bagParameters);
                        // An empty element gets no EndElement node, so pushing it would leave the
                        // stack unbalanced.
                        if (!bSingle)
                        {
                            _tagStack.Push(elementOpen);
                        }
                        xmlProcessor.OnOpenTag(this, elementOpen, bSingle);
                        break;
                    }
                case XmlNodeType.EndElement:
                    {
                        // The close is reported before the pop, so the closed element is still on
                        // the stack during OnCloseTag.
                        xmlProcessor.OnCloseTag(this, new XMLElementClose(reader.Name));
                        _tagStack.Pop();
                        break;
                    }
                case XmlNodeType.Text:
                // CDATA content arrives as plain text, without its markers.
                case XmlNodeType.CDATA:
                    {
                        xmlProcessor.OnTextBlock(this, new XMLElementText(reader.Value));
                        break;
                    }
                case XmlNodeType.Comment:
                    {
                        xmlProcessor.OnComment(this, new XMLElementText(reader.Value));
                        break;
                    }
                case XmlNodeType.XmlDeclaration:
                case XmlNodeType.ProcessingInstruction:
                case XmlNodeType.DocumentType:
                    {
                        // Name and value are joined by one space; e.g. a declaration with name
                        // "xml" and value version="1.0" gives xml version="1.0".
                        xmlProcessor.OnDirective(this, new XMLElementText(reader.Name + " " + reader.Value));
                        break;
                    }
            }
        }

        #endregion
    }
}
