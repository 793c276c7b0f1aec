/*
 * Reads bookmarks from a Firefox profile store into a buffer target. The store is opened in
 * OnStartImport and disposed in a finally block once processing ends. Each stored link with a
 * valid URL becomes a buffered LinkEx with its title, plus the folder path and tag names looked up
 * by the link's ID. A non-empty description attribute is copied into the page description
 * metadata.
 */
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Model;
using Linker.Storage.FireFox.Contract.Model;
using Linker.Storage.FireFox.Persistence;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Location;

namespace Linker.Engine.Exchange.Import.Source
{
    public class SourceFirefox 
        : ISource
    {
        private readonly IBufferTarget _bufferTarget;
        private readonly string _strFilePath;

        private FirefoxStorage _firefoxStorage;

        public SourceFirefox(IBufferTarget bufferTarget, string filePath)
        {
            _bufferTarget = bufferTarget;
            _strFilePath = filePath;
        }

        public void Process(IMonitor monitor)
        {
            try
            {
                OnStartImport(monitor);
                OnProcess(monitor);
            } finally {
                OnFinishedImport(monitor);
            }
        }

        protected internal virtual void OnStartImport(IMonitor monitor)
        {
            _firefoxStorage = FirefoxStorage.Open(_strFilePath);
        }

        protected internal virtual void OnProcess(IMonitor monitor)
        {
            foreach (FirefoxLink firefoxLink in _firefoxStorage.Links.FetchAll())
            {
                // Entries that fail URLHelper.IsValidURL are skipped without buffering anything.
                if (!URLHelper.IsValidURL(firefoxLink.URL))
                    continue;

                Url imageUrl = new Url(firefoxLink.URL, "http");
                // AddLink returns the buffered LinkEx for this URL, and the fields below are set
                // on it.
                LinkEx linkEx = _bufferTarget.AddLink(imageUrl);

                linkEx.Name = firefoxLink.Title;
                linkEx.Folders.Add(_firefoxStorage.Folders.GetPath(firefoxLink.ID));
                linkEx.Tags.Add(_firefoxStorage.Tags.FetchNames(firefoxLink.ID));

                ProcessAttributes(linkEx, _firefoxStorage.Attributes.Fetch(firefoxLink.ID));
            }
        }

        protected internal virtual void OnFinishedImport(IMonitor monitor)
        {
            if (_firefoxStorage != null)
            {
                _firefoxStorage.Dispose();
                _firefoxStorage = null;
            }
        }


        private void ProcessAttributes(LinkEx linkEx, System.Collections.Generic.IEnumerable<FirefoxAttribute> enumAttributes)
        {
            foreach (FirefoxAttribute fireAttribute in enumAttributes)
            {
                if (string.IsNullOrEmpty(fireAttribute.Value))
                    continue;

                // Only the description attribute is mapped. Any other attribute name is ignored,
                // as are empty values above.
                switch (fireAttribute.Name)
                {
                    case "description":
                        linkEx.MetaData.SetValue(MetaID.PageDescription, fireAttribute.Value);
                        break;
                }
            }
        }
    }
}
