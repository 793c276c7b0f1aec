/*
 * Parses a page's HTML source and collects the links it contains. The monitor supplies the page
 * URL and the source text. A link extractor is built around the application's MIME type map, when
 * the MIME service is registered, and around URLHelper.FilterSpecialLink. The HTML parser then
 * feeds the parsed source into that extractor. The extractor's links are copied into the monitor's
 * result together with the page URL.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Interfaces;
using System;

namespace Linker.Engine.Actions.NotUsed
{
    public class ExtractURLsParams
    {
        public string PageURL { get; set; }
        public string SourceText { get; set; }
    }

    public class ExtractURLsResult
    {
        public string PageURL { get; set; }
        public LinkCollection Links { get; set; }
        /// <summary>
        /// Execute never sets this property, so it stays null in the result.
        /// </summary>
        public WelmeLio.Core.Collections.TreeNamed.TreeRoot<LinkCollection> LinkTree { get; set; }
    }

    public class ExtractURLsAction : IAsynAction<ExtractURLsParams, ExtractURLsResult>
    {
        #region IAsynAction<ExtractURLsParams, ExtractURLsResult> Members

        public void Initialise(Monitor<ExtractURLsParams, ExtractURLsResult> monitor)
        {
        }

        public void Execute(Monitor<ExtractURLsParams, ExtractURLsResult> monitor)
        {
            HTMLParser htmlParser = new HTMLParser();
            // Stays null when the application has no IAppMIMEService registered, and the extractor
            // is then built with a null map.
            MIMETypeFileMap mapMimeType = null;


            IAppMIMEService serviceMimeType = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.FindFirst<IAppMIMEService>();

            if (serviceMimeType != null)
            {
                mapMimeType = serviceMimeType.MimeTypes;
            }

            monitor.SetMessageTemplate("Processing");

            ResourceExtractorLink processor = new ResourceExtractorLink(mapMimeType, new Func<string, bool>(URLHelper.FilterSpecialLink));
            // The page URL becomes the extractor's base address.
            processor.BaseAddress = monitor.Parameter.PageURL;


            // The parser receives a delegate that returns monitor.Running, so it can check whether
            // the monitor is still running while it processes the source.
            htmlParser.ProcessSource(monitor.Parameter.SourceText, processor, () => { return monitor.Running; });

            // Only PageURL and Links are filled in here.
            monitor.Result = new ExtractURLsResult() { PageURL = monitor.Parameter.PageURL, Links = processor.Links };

            monitor.SetMessageTemplate("Processed");
        }

        public void Abandon()
        {
        }

        #endregion
    }
}
