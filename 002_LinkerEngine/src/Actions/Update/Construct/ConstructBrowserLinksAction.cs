/*
 * Imports links captured from a browser into the landing zone. Each JSON file in the source folder
 * decodes into a BrowserLink whose HTML text is parsed, using its location, into one shared
 * in-memory collection. When that collection has any links, they are written to landing-zone
 * storage in one large update under the given destination folder and tags. Capture files that
 * parsed are deleted afterwards, unless the run was stopped. The result carries the stored link
 * count and a message for the user.
 */
using System;
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Constant;
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Import.Parser;
using Linker.Engine.Exchange.Import.Source;
using Linker.Engine.Exchange.Import.Target;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Parameter;
using WelmeLio.ApplicationCore.Boot.Tasks.Messages;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace Linker.Engine.Actions.Update.Construct
{
    public class ConstructBrowserLinksParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// Folder scanned for *.json captures; a missing folder simply yields no links.
        /// </summary>
        public string SourceFolder { get; set; }
        public string DestFolder { get; set; }
        public string DestTags { get; set; }
    }

    public class ConstructBrowserLinksResult : Interfaces.IRefreshResult, Interfaces.IMessageResult
    {
        public int LinkCount { get; set; }
        public string Message { get; set; }

        public Constant.DisplayElements Elements => Constant.DisplayElements.ConstructLinks;
    }

    class ConstructBrowserLinksAction : IAsynAction<ConstructBrowserLinksParams, ConstructBrowserLinksResult>
    {
        public void Initialise(Monitor<ConstructBrowserLinksParams, ConstructBrowserLinksResult> monitor)
        {
            monitor.SetMessageTemplate("Browser Links Import: <%Status%>");
        }

        public void Execute(Monitor<ConstructBrowserLinksParams, ConstructBrowserLinksResult> monitor)
        {
            BufferTarget bufferLinks = null;
            LinkExCollection linkCollection = new LinkExCollection();
            int count = 0;
            // Case-insensitive so the same path written with different letter case is queued only
            // once.
            HashSet<string> filesToDelete = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Every capture parses into this one buffer, so all files are stored together in a
            // single update.
            bufferLinks = new BufferTarget(linkCollection);
            if (System.IO.Directory.Exists(monitor.Parameter.SourceFolder))
            {
                foreach (var file in System.IO.Directory.EnumerateFiles(monitor.Parameter.SourceFolder, "*.json"))
                {
                    try
                    {
                        WelmeLio.ApplicationCore.Boot.Tasks.Messages.BrowserLink browserLink;
                        using (System.IO.StreamReader fs = new System.IO.StreamReader(file))
                            browserLink = fs.DecodeFrom<WelmeLio.ApplicationCore.Boot.Tasks.Messages.BrowserLink>();

                        // The capture's location is passed to the HTML parser with its text, and
                        // links found go into bufferLinks.
                        var fromSourceHTML = new SourceTextString(new ParserTextHTML(browserLink.location, bufferLinks), browserLink.text);
                        fromSourceHTML.Process(monitor);
                        // Reached only when decoding and parsing both succeed, so a broken file
                        // stays on disk and is read again next run.
                        filesToDelete.Add(file);
                    }
                    catch { /* Ignore failure. */}
                }
            }

            // Storage is opened only when something was parsed, so an empty folder never touches
            // the landing zone.
            if (linkCollection.Count > 0)
            {
                using (IWebLynxStorage landingLinkerStorage = monitor.Parameter.Exchange.LandingZoneStorageOpen())
                using (landingLinkerStorage.EnterLargeLinkUpdate())
                {
                    // The returned count, not the buffer size, is what the message reports.
                    count = Engine.Exchange.Import.ImportProcessor.UpdateDataStore(monitor, landingLinkerStorage, linkCollection, monitor.Parameter.DestFolder, monitor.Parameter.DestTags, false);
                }
            }

            // A cancelled run keeps the captures, as some of their links may not be stored.
            if (!monitor.Running)
                filesToDelete.Clear();

            foreach (var file in filesToDelete)
            {
                // A file that cannot be deleted is left in place and will be imported again on a
                // later run.
                try { System.IO.File.Delete(file); }
                catch { /* Ignore failure. */}
            }

            monitor.Result = new ConstructBrowserLinksResult()
            {
                LinkCount = count,
                Message = count > 0 ? $"{count} browser links added to L.Z." : string.Empty
            };
        }

        public void Abandon()
        {
        }
    }

}
