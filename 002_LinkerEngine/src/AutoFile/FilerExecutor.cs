/*
 * Turns one or more rule sets into a flat processor list and runs them against a single link. Only
 * rules that are enabled, executable and produce a processor are kept, and their target elements
 * are merged into one mask. ProcessLink feeds the link's URL, its stored and online titles and
 * descriptions, and optionally text taken from its stored HTML through every matching processor,
 * each of which edits one shared ContextLink.
 */
using Linker.Engine.AutoFile.RuleProcessors;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.WEB.Markup.HTML.Extraction;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Linker.Engine.AutoFile
{
     public class FilerExecutor
    {
        /// <summary>
        /// Union of every processor's target elements; lets ProcessLink skip fetching page content
        /// when no processor reads it.
        /// </summary>
        LinkElement _linkElementAll = Rules.Constants.LinkElement.None;

        readonly List<Processor_Base> _lstProcessors = new List<Processor_Base>();

        public FilerExecutor(AutoFiler autoFillerSource)
        {
            AddFiler(autoFillerSource);
        }

        public FilerExecutor(IEnumerable<AutoFiler> enumAutoFillerSource)
        {
            foreach (var filerSource in enumAutoFillerSource)
            {
                AddFiler(filerSource);
            }
        }

        public int Count => _lstProcessors.Count;

        public Processor_Base this[int intIndex] => _lstProcessors[intIndex];

        public bool IsEmpty()
        {
            return (_lstProcessors.Count == 0);
        }

        public bool ProcessLink(ContextLocation contextLocation, LinkEdit linkEdit)
        {
            ContextLink contextLink = new ContextLink(contextLocation, linkEdit);

            ProcessLinkText(contextLocation, contextLink, LinkElement.URL, linkEdit.URL);
            ProcessLinkText(contextLocation, contextLink, LinkElement.Title, linkEdit.Page?.Name, linkEdit.PageOnline?.Name);
            ProcessLinkText(contextLocation, contextLink, LinkElement.Description, linkEdit.Page?.Description, linkEdit.PageOnline?.Description);

            if ((_linkElementAll & (LinkElement.Content)) != Rules.Constants.LinkElement.None)
            {
                HTMLParser htmlParser = new HTMLParser();
                var content = contextLocation.LinkStorage.FetchContent(linkEdit);

                if (content != null && !string.IsNullOrEmpty(content.ContentHTML))
                {
                    // The parser hands over text in pieces and each piece is matched on its own,
                    // so a processor can fire more than once per page.
                    htmlParser.ProcessSnippet(content.ContentHTML, new ExtractorTextProcess((strText) =>
                    {
                        ProcessLinkText(contextLocation, contextLink, LinkElement.Content, strText);
                    }));
                }
            }

            // UpdateLocations always runs; HasChanges is only asked when it returns zero or less.
            return (contextLink.UpdateLocations() > 0 || contextLink.HasChanges());
        }

        void AddFiler(AutoFiler autoFillerSource)
        {
            int intIndex = 0;
            int intOffset = _lstProcessors.Count;

            for (; intIndex < autoFillerSource.Rules.Count; intIndex++)
            {
                var ruleSource = autoFillerSource.Rules[intIndex];

                if (ruleSource.Enabled && ruleSource.CanExecute)
                {
                    var processor = ruleSource.GetProcessor();

                    if (processor != null)
                    {
                        // Index is the processor count before this rule set plus the rule's
                        // position in it, e.g. with two processors already added, the rule at
                        // position 1 gets index 3.
                        processor.Index = intOffset + intIndex;
                        _lstProcessors.Add(processor);

                        _linkElementAll |= processor.LinkSelector.ElementAppliesTo;
                    }
                }
            }
        }

        void ProcessLinkText(ContextLocation filerContext, ContextLink contextLink, LinkElement elementLinkText, params string[] strLinkText)
        {
            foreach (var processor in _lstProcessors)
            {
                if (processor.LinkSelector.IsElementMatch(elementLinkText))
                {
                    // Either the page's or the site's online status satisfies the state test; a
                    // missing page or site passes null.
                    if (processor.LinkSelector.IsStateMatch(contextLink.Link?.PageOnline?.OnlineStatus) ||
                        processor.LinkSelector.IsStateMatch(contextLink.Link?.SiteOnline?.OnlineStatus))
                    {
                        // Each value is tested separately, so a processor matching both the stored
                        // and the online title applies twice.
                        foreach (var strURL in strLinkText)
                        {
                            if (processor.LinkSelector.IsTextMatch(strURL, elementLinkText))
                            {
                                processor.ApplyFilling(filerContext, contextLink);
                            }
                        }
                    }
                }
            }
        }
    }
}
