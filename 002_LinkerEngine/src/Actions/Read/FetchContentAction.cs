/*
 * Builds one HTML document from the stored content of several links, in the order the caller
 * listed them. Execute loads the content records, sorts them back into request order, then streams
 * them through a chain: the parser feeds HTMLStructure, which passes to PageDisplayProcessor,
 * which writes through HTMLCompiler into a StringWriter over a StringBuilder. Each link gets a
 * title block followed by its processed HTML or a fixed message when it has no content.
 */
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Text;
using System.IO;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Processor;
namespace Linker.Engine.Actions.Read
{
    internal class FetchContentParams
    {
        public AsyncExchangeRead Exchange { get; set; }

        public IList<LinkURL> PageIDs { get; set; }
    }

    public class FetchContentResult
    {
        #region Properties

        public string ContentDocument { get; set; }

        #endregion
    }

    internal class FetchContentAction : IAsynAction<FetchContentParams, FetchContentResult>
    {
        #region Async Members

        public void Initialise(Monitor<FetchContentParams, FetchContentResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link Content: <%Status%>");
        }

        public void Execute(Monitor<FetchContentParams, FetchContentResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // The index records each requested ID's position; sorting with it makes the output
                // follow PageIDs whatever order storage returns the records in.
                var orderIndex = new ItemOrderIndex<ILinkIDEquate>(monitor.Parameter.PageIDs);
                var lstContent = new List<LinkContent>(linkerStorage.LinkListContentStorage.FetchItems(monitor.Parameter.PageIDs));
                lstContent.Sort(new ItemOrderIndexComparer<ILinkIDEquate>(orderIndex));
                var strBdHTML = new StringBuilder();

                using (var docWriter = new StringWriter(strBdHTML))
                {
                    HTMLParser htmlParse = new HTMLParser();
                    var structFormatter = new HTMLCompiler(docWriter);
                    // processHTML is kept in its own variable because its BaseAddress is changed
                    // for every item inside the loop.
                    var processHTML = new PageDisplayProcessor(true, structFormatter);
                    var pageProcessor = new HTMLStructure(processHTML);

                    // OnBegin before the loop and OnEnd after it bracket every block written for
                    // the items.
                    pageProcessor.OnBegin(htmlParse);

                    foreach (var item in lstContent)
                    {
                        pageProcessor.AddTitleBlock(htmlParse, item.Name);

                        if (item.HasContent())
                        {
                            // BaseAddress is set before each snippet is parsed, so each page's
                            // HTML is processed against its own online URL, not the previous
                            // item's.
                            processHTML.BaseAddress = item.OnlineURL;
                            htmlParse.ProcessSnippet(item.ContentHTML, pageProcessor);
                        }
                        else
                        {
                            // Items with no content still get a title block, followed by this
                            // message instead of a body.
                            pageProcessor.AddMessage(htmlParse, "No readable content detected");
                        }
                    }

                    pageProcessor.OnEnd(htmlParse);
                }

                // The text is read after the writer is disposed, when the StringBuilder holds the
                // whole document.
                monitor.Result = new FetchContentResult {ContentDocument = strBdHTML.ToString()};
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
