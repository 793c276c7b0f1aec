/*
 * Bridges GUI callers and a LinkerDocument's storage for reads. Each Start method packs its
 * arguments, plus a reference to this object, into a params object and hands it to a private
 * Background processor created at highest thread priority. It returns that processor's tracker and
 * passes the completion callback through. The actions get this object so they can call
 * LinkStorageOpen, which clones the document's main storage connection. Icons can also be read
 * synchronously: FetchIcon looks up the stored icon through a cloned connection and decodes its
 * bytes with OpenImage, and if none is stored it can ask the document's link check manager to
 * download it. Dispose releases the processor and drops both references, so Start calls need an
 * undisposed instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Linker.Engine.Actions.Read;
using Linker.Engine.Document;
using Linker.Engine.Model;
using Linker.Storage.Chrome.Contract;
using Linker.Storage.Chrome.Persistence;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using Linker.Storage.FireFox.Contract;
using Linker.Storage.FireFox.Persistence;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WPFGUI.ImageProcess;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using Linker.Engine.Actions.ReadDelta;

namespace Linker.Engine.AsyncOperation.GUIOperation
{
    /// <summary>
    /// Each instance owns its own background processor, so actions started here run on that
    /// processor rather than on a shared one.
    /// </summary>
    public class AsyncExchangeRead : IDisposable
    {
        /// <summary>
        /// Set by the first DisposeObject call and read by Disposed, so the release block inside
        /// DisposeObject runs only once.
        /// </summary>
        private bool _bDisposed = false;
        private LinkerDocument _linkerDocument;
        private Background _backProcessor;
        private IWebLynxStorage _linkerStorage;

        /// <summary>
        /// The document is dereferenced immediately, so it must not be null; its storage is
        /// captured once here and later cloned per use.
        /// </summary>
        internal AsyncExchangeRead(LinkerDocument linkerDocument)
        {
            _linkerDocument = linkerDocument;
            _backProcessor = Background.CreatePrivate(ThreadPriority.Highest);

            // Document and its data is not asynchronous always use main connection
            _linkerStorage = _linkerDocument.LinkerStorage;
        }

        #region IDisposable implementation

        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed members are released only when called from Dispose (bDisposing true); the
        /// finalizer path just marks the object disposed without touching the processor.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)
                {
                    if (_backProcessor != null)
                    {
                        _backProcessor.Dispose();
                        _backProcessor = null;
                    }
                    _linkerDocument = null;
                    _linkerStorage = null;
                }
            }
            _bDisposed = true;
        }

        #region IDisposable support Def

        protected bool Disposed
        {
            get { return _bDisposed; }
        }

        protected void ThrowIfDisposed()
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        #endregion

        /// <summary>
        /// Passes false so the finalizer thread never disposes the managed processor, which may
        /// already have been finalized.
        /// </summary>
        ~AsyncExchangeRead()
        {
            DisposeObject(false);
        }
        #endregion

        #region Public properties

        public LinkerDocument Document
        {
            get { return _linkerDocument; }
        }

        public Background Processor
        {
            get { return _backProcessor; }
        }

        #endregion

        #region Public forground lvl1 method calls

        /// <summary>
        /// Returns a clone so each caller owns, and must dispose, its own connection while the
        /// document's main connection stays open, as OpenExisting does with its using block.
        /// </summary>
        internal IWebLynxStorage LinkStorageOpen()
        {
            return _linkerStorage.Clone();
        }

        /// <summary>
        /// Needs only this exchange as input; the count arrives through the tracker's result when
        /// the action completes.
        /// </summary>
        public ITracker<FetchTotalLinkCountResult> StartFetchTotalLinkCount(Action<ITracker<FetchTotalLinkCountResult>> actComplete)
        {
            FetchTotalLinkCountParams Params_new = new FetchTotalLinkCountParams() { Exchange = this };
            return _backProcessor.Start<FetchTotalLinkCountAction, FetchTotalLinkCountParams, FetchTotalLinkCountResult>(Params_new, actComplete);
        }

        /// <summary>
        /// A new DeltaMonitor is built from the given DeltaRecord on every call, so concurrent
        /// delta fetches don't share monitor state; syncItems is forwarded unchanged.
        /// </summary>
        public ITracker<FetchDeltaFoldersResult> StartFetchDeltaFolders(DeltaRecord deltaRecord, bool syncItems, Action<ITracker<FetchDeltaFoldersResult>> actComplete)
        {
            FetchDeltaFoldersParams Params_new = new FetchDeltaFoldersParams() 
            { 
                Exchange = this,
                ChangeMonitor = new DeltaMonitor(deltaRecord),
                SyncItems = syncItems
            };
            return _backProcessor.Start<FetchDeltaFoldersAction, FetchDeltaFoldersParams, FetchDeltaFoldersResult>(Params_new, actComplete);
        }

        /// <summary>
        /// Same pattern as StartFetchDeltaFolders, but it schedules the tag delta action.
        /// </summary>
        public ITracker<FetchDeltaTagsResult> StartFetchDeltaTags(DeltaRecord deltaRecord, bool syncItems, Action<ITracker<FetchDeltaTagsResult>> actComplete)
        {
            FetchDeltaTagsParams Params_new = new FetchDeltaTagsParams()
            {
                Exchange = this,
                ChangeMonitor = new DeltaMonitor(deltaRecord),
                SyncItems = syncItems
            };
            return _backProcessor.Start<FetchDeltaTagsAction, FetchDeltaTagsParams, FetchDeltaTagsResult>(Params_new, actComplete);
        }

        /// <summary>
        /// A null selection returns null without starting anything, so actComplete is never invoked
        /// and callers must check the returned tracker; the filter is passed on without a null
        /// check.
        /// </summary>
        public ITracker<FetchDeltaLinksResult> StartFetchDeltaLinks(SourceSelection sourceSelection, SourceFilter sourceFilter, DeltaRecord deltaRecord, bool syncItems, Action<ITracker<FetchDeltaLinksResult>> actComplete)
        {
            if (sourceSelection == null)
            {
                return null;
            }
            FetchDeltaLinksParams Params_new = new FetchDeltaLinksParams()
            {
                Exchange = this,
                Selection = sourceSelection,
                Filter = sourceFilter,
                ChangeMonitor = new DeltaMonitor(deltaRecord),
                SyncItems = syncItems
            };
            return _backProcessor.Start<FetchDeltaLinksAction, FetchDeltaLinksParams, FetchDeltaLinksResult>(Params_new, actComplete);
        }

        /// <summary>
        /// As with delta links, a null selection yields a null tracker and no callback; linkCount
        /// and browserID are forwarded as given.
        /// </summary>
        public ITracker<FetchBrowseLinksResult> StartFetchBrowseLinks(SourceSelection sourceSelection, int linkCount, string browserID, Action<ITracker<FetchBrowseLinksResult>> actComplete)
        {
            if (sourceSelection == null)
            {
                return null;
            }
            FetchBrowseLinksParams Params_new = new FetchBrowseLinksParams()
            {
                Exchange = this,
                Selection = sourceSelection,
                LinkCount = linkCount,
                BrowserID = browserID
            };
            return _backProcessor.Start<FetchBrowseLinksAction, FetchBrowseLinksParams, FetchBrowseLinksResult>(Params_new, actComplete);
        }

        /// <summary>
        /// Fetches one link by URL; includeExtras is forwarded to the action unchanged.
        /// </summary>
        public ITracker<FetchLinkResult> StartFetchLink(LinkURL linkUrl, bool includeExtras, Action<ITracker<FetchLinkResult>> actComplete)
        {
            FetchLinkParams Params_new = new FetchLinkParams() { Exchange = this, LinkUrl = linkUrl, IncludeExtras = includeExtras };
            return _backProcessor.Start<FetchLinkAction, FetchLinkParams, FetchLinkResult>(Params_new, actComplete);
        }


        /// <summary>
        /// Like StartFetchLink, but it also carries the includeIcon flag into the edit action.
        /// </summary>
        public ITracker<FecthLinkEditResult> StartFecthLinkEdit(LinkURL linkUrl, bool includeExtras, bool includeIcon, Action<ITracker<FecthLinkEditResult>> actComplete)
        {
            FecthLinkEditParams Params_new = new FecthLinkEditParams() { Exchange = this, LinkUrl = linkUrl, IncludeExtras = includeExtras, IncludeIcon = includeIcon };
            return _backProcessor.Start<FecthLinkEditAction, FecthLinkEditParams, FecthLinkEditResult>(Params_new, actComplete);
        }

        /// <summary>
        /// The list is copied, so changes the caller makes after this call don't reach the queued
        /// action; a null list throws ArgumentNullException from the List constructor.
        /// </summary>
        public ITracker<FetchTagsResult> StartFetchTags(List<LinkURL> linkUrls, Action<ITracker<FetchTagsResult>> actComplete)
        {
            FetchTagsParams Params_new = new FetchTagsParams() { Exchange = this, PageIDs = new List<LinkURL>(linkUrls) };
            return _backProcessor.Start<FetchTagsAction, FetchTagsParams, FetchTagsResult>(Params_new, actComplete);
        }

        /// <summary>
        /// Copies the URL list for the same reason as StartFetchTags.
        /// </summary>
        public ITracker<FetchNotesResult> StartFetchNotes(List<LinkURL> linkUrls, Action<ITracker<FetchNotesResult>> actComplete)
        {
            FetchNotesParams Params_new = new FetchNotesParams() { Exchange = this, PageIDs = new List<LinkURL>(linkUrls) };
            return _backProcessor.Start<FetchNotesAction, FetchNotesParams, FetchNotesResult>(Params_new, actComplete);
        }

        /// <summary>
        /// Copies the URL list for the same reason as StartFetchTags.
        /// </summary>
        public ITracker<FetchContentResult> StartFetchContent(List<LinkURL> linkUrls, Action<ITracker<FetchContentResult>> actComplete)
        {
            FetchContentParams Params_new = new FetchContentParams() { Exchange = this, PageIDs = new List<LinkURL>(linkUrls) };
            return _backProcessor.Start<FetchContentAction, FetchContentParams, FetchContentResult>(Params_new, actComplete);
        }

        /// <summary>
        /// Asynchronous counterpart of FetchIcon: the path is carried to the action in IconUrl.
        /// </summary>
        public ITracker<FetchIconResult> StartFetchIcon(string iconPath, Action<ITracker<FetchIconResult>> actComplete)
        {
            FetchIconParams Params_new = new FetchIconParams() { IconUrl = iconPath, Exchange = this };
            return _backProcessor.Start<FetchIconAction, FetchIconParams, FetchIconResult>(Params_new, actComplete);
        }

        /// <summary>
        /// Doesn't wait for or report completion; the request goes straight to the document's link
        /// check manager.
        /// </summary>
        public void StartDownloadIcon(string iconPath)
        {
            _linkerDocument.LinkCheckManager.DownloadIcon(iconPath, false);
        }

        /// <summary>
        /// Runs on the caller's thread. A null or empty path gives null. A stored icon is decoded
        /// and returned. Otherwise the result is null even when a download is requested, so the
        /// caller has to ask again after the download finishes.
        /// </summary>
        public BitmapImage FetchIcon(string iconPath, bool bDownloadIfMissing)
        {
            if (string.IsNullOrEmpty(iconPath))
            {
                return null;
            }
            BitmapImage RV_Image = OpenExisting(iconPath);
            if (RV_Image == null)
            {
                if (bDownloadIfMissing)
                {
                    // Attempt to dowload the icon and notify when completed
                    _linkerDocument.LinkCheckManager.DownloadIcon(iconPath, false);
                }
            }
            return RV_Image;
        }

        /// <summary>
        /// The stream can be disposed right after decoding because OpenImage uses
        /// BitmapCacheOption.OnLoad, which reads all the data during EndInit; a null array throws
        /// from the MemoryStream constructor before any decode.
        /// </summary>
        public static BitmapImage OpenImage(byte[] abImage)
        {
            BitmapImage RV_Image = null;
            using (MemoryStream Stream_Image = new MemoryStream(abImage))
            {
                RV_Image = OpenImage(Stream_Image);
            }
            return RV_Image;
        }

        /// <summary>
        /// OnLoad caching makes EndInit read the whole stream, so the caller may close it
        /// afterwards. Any decode exception is swallowed and null is returned, so corrupt bytes
        /// look the same as a missing icon.
        /// </summary>
        public static BitmapImage OpenImage(Stream memoryStream)
        {
            BitmapImage RV_Image = null;
            try
            {
                RV_Image = new BitmapImage();
                RV_Image.BeginInit();
                RV_Image.CacheOption = BitmapCacheOption.OnLoad;
                RV_Image.StreamSource = memoryStream;
                RV_Image.EndInit();
            }
            catch (Exception)
            {
                if (RV_Image != null)
                {
                    RV_Image = null;
                }
            }
            return RV_Image;
        }

        /// <summary>
        /// Converts the source through ImageHelper.StreamToImage with 32 as given, then re-encodes
        /// the result as PNG bytes. It returns null if conversion yields no image or the PNG save
        /// throws. In both non-null cases the intermediate image is disposed.
        /// </summary>
        public static byte[] ProcessIcon(MemoryStream msSource, MIMEType mimeType)
        {
            byte[] abRV_Icon = null;
            Image Image_Icon = null;
            Image_Icon = ImageHelper.StreamToImage(msSource, mimeType, 32);
            if (Image_Icon != null)
            {
                try
                {
                    using (MemoryStream Stream_Icon = new MemoryStream())
                    {
                        Image_Icon.Save(Stream_Icon, ImageFormat.Png);
                        abRV_Icon = Stream_Icon.ToArray();
                    }
                }
                catch {}
                Image_Icon.Dispose();
                Image_Icon = null;
            }
            return abRV_Icon;
        }


        #endregion

        #region Private back (lvl2) methods

        /// <summary>
        /// Opens a private cloned connection inside using, so it is closed after the lookup; it
        /// returns null when no icon is stored for the path or its bytes fail to decode.
        /// </summary>
        private BitmapImage OpenExisting(string iconPath)
        {
            BitmapImage RV_Image = null;
            using (IWebLynxStorage Storage_Open = LinkStorageOpen())
            {
                OnlineIcon onlineIcon = Storage_Open.IconStorage.FetchIcon(iconPath);
                if (onlineIcon != null)
                {
                    RV_Image = OpenImage(onlineIcon.Image);
                }
            }
            return RV_Image;
        }

        #endregion
    }
}
