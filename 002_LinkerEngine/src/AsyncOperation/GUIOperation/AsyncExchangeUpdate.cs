/*
 * Wraps one LinkerDocument with its own Background processor and turns each requested change to
 * links, tags, folders, imports, exports and constructs into a queued background action. Every
 * Start method builds that action's params object, always setting Exchange to this instance. It
 * copies any IEnumerable argument into a new list, then hands the params and the optional
 * completion callback to the processor's Start and returns the tracker that Start gives back. The
 * document and processor are set once in the internal constructor and released together by
 * Dispose, after which Document and Processor return null.
 */
using Linker.Engine.Actions.Exchange.Export;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.Actions.Exchange.Import.Interactive;
using Linker.Engine.Actions.Update.Automated;
using Linker.Engine.Actions.Update.Construct;
using Linker.Engine.Actions.Update.Folder;
using Linker.Engine.Actions.Update.Links;
using Linker.Engine.Actions.Update.LinksContent;
using Linker.Engine.Actions.Update.Tag;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using Linker.Engine.AutoFile;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Constant;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Model;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using System;
using System.Collections.Generic;

using Linker.Engine.Document;

namespace Linker.Engine.AsyncOperation.GUIOperation
{
    /// <summary>
    /// This class provides the tooling to effect changes to a particular linker document that
    /// represents a linker repository for the purpose of defining and organizing links, tagging and putting
    /// in folders.
    /// </summary>
    public class AsyncExchangeUpdate
    {

        /// <summary>
        /// Set by DisposeObject and never cleared; Disposed and ThrowIfDisposed read it.
        /// </summary>
        private bool _bDisposed = false;
        /// <summary>
        /// The document this instance was built for; set to null by Dispose, so Document returns
        /// null afterwards.
        /// </summary>
        private LinkerDocument _linkerDocument;
        /// <summary>
        /// Each instance creates its own processor in the constructor through CreatePrivate, and
        /// every Start method queues onto it; disposed and set to null by Dispose.
        /// </summary>
        private Background _backProcessor;


        #region Internal API

        /// <summary>
        /// Only code in this assembly can create the wrapper. The document is stored without a null
        /// check, so callers must pass a non-null one: LinkStorageOpen dereferences it later.
        /// </summary>
        internal AsyncExchangeUpdate(LinkerDocument linkerDocument)
        {
            _linkerDocument = linkerDocument;
            _backProcessor  = Background.CreatePrivate();
        }

       /// <summary>
       /// This method performs an exhaustive set of dispose tasks for the class and things that it holds
       /// onto to avoid memory leakage and loss of resources in general.
       /// </summary>
        public void Dispose()
        {
            // Passing true takes the branch that disposes the processor and drops the document
            // reference.
            DisposeObject(true);
            // Stops the finalizer from running later, since the release work has already been done
            // here.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object and its background processor.
        /// </summary>
        /// <param name="bDisposing">If set to <c>true</c> if actualy Disposing else finalizing.</param>
        protected virtual void DisposeObject(bool bDisposing)
        {
            // The guard makes repeated calls skip the release steps, so calling Dispose twice does
            // no further work.
            if (!_bDisposed)
            {
                // On the finalizer path bDisposing is false and the processor and document are
                // left untouched, because other managed objects may already have been finalized by
                // then.
                if (bDisposing)
                {
                    if (_backProcessor != null)
                    {
                        // Set to null after disposal so Processor exposes null rather than a
                        // disposed object.
                        _backProcessor.Dispose();
                        _backProcessor = null;
                    }

                    // Only the reference is dropped; the document itself is not disposed here.
                    _linkerDocument = null;
                }
            }

            // Set on both the dispose and the finalize paths, including when the guard already
            // found it true.
            _bDisposed = true;
        }

        /// <summary>
        /// Gets the disposed indicator which is true when this object has bee disposed / finalized.
        /// </summary>
        protected bool Disposed
        {
            get { return _bDisposed; }
        }

        /// <summary>
        /// Throws exception ObjectDisposedException if Disposed becomes true.
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (_bDisposed)
            {
                // Uses the runtime type name, so a derived class reports its own name in the
                // exception.
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        /// <summary>
        /// Desructor for this object to ensure proper disposal of resources when it is collected.
        /// </summary>
        ~AsyncExchangeUpdate()
        {
            // Finalizer path: only the flag is set, because DisposeObject skips the release block
            // when bDisposing is false.
            DisposeObject(false);
        }

        /// <summary>
        /// Returns null once Dispose has run.
        /// </summary>
        public LinkerDocument Document { get { return _linkerDocument; } }

        /// <summary>
        /// The same processor the Start methods queue onto; null after Dispose.
        /// </summary>
        public Background Processor { get { return _backProcessor; } }
        #endregion

        #region Exchange Functions

        /// <summary>
        /// Returns the result of Clone on the document's LinkerStorage, not the storage object the
        /// document holds. Must be called before Dispose, because afterwards _linkerDocument is
        /// null and the call throws NullReferenceException.
        /// </summary>
        internal Linker.Storage.Contract.Interface.Storage.IWebLynxStorage LinkStorageOpen()
        {
            return _linkerDocument.LinkerStorage.Clone();
        }

        /// <summary>
        /// Reads the landing-zone document from DocumentMacrosLZ.LandingZone rather than from this
        /// instance's own document, so the result does not depend on which document this object
        /// wraps.
        /// </summary>
        internal Linker.Storage.Contract.Interface.Storage.IWebLynxStorage LandingZoneStorageOpen()
        {
            LinkerDocument LZlinkerDocument = DocumentMacrosLZ.LandingZone;
            // Returns null when no landing-zone document is available, so callers must check
            // before using the storage.
            return LZlinkerDocument != null ? LZlinkerDocument.LinkerStorage.Clone() : null;
        }



        /// <summary>
        /// Queues a NewDocumentVALMEMEXAction on this object's private background processor. The only
        /// argument the action gets is this object, so it reaches the document through Exchange.
        /// </summary>
        public ITracker<NewDocumentVALMEMEXResult> StartNewDocumentVALMEMEX(Action<ITracker<NewDocumentVALMEMEXResult>> actComplete = null)
        {
            // Set the parameters for the operation
            NewDocumentVALMEMEXParams param = new NewDocumentVALMEMEXParams
            {
                Exchange = this
            };

            // Start takes the action type, its params type and its result type as type arguments.
            // The tracker it returns and the callback's argument share that result type.
            // actComplete defaults to null here.
            return _backProcessor.Start<NewDocumentVALMEMEXAction, NewDocumentVALMEMEXParams, NewDocumentVALMEMEXResult>(param, actComplete);
        }

        /// <summary>
        /// pageInfo and overWrite are forwarded as given; what Overwrite controls is decided by
        /// UpdateLinkAction.
        /// </summary>
        public ITracker<UpdateLinkResult> StartUpdateLink(PageInfo pageInfo, bool overWrite, Action<ITracker<UpdateLinkResult>> actComplete)
        {
            // Set the parameters for the operation
            UpdateLinkParams param = new UpdateLinkParams
            {
                Exchange = this,
                PageInfo = pageInfo,
                Overwrite = overWrite
            };

            return _backProcessor.Start<UpdateLinkAction, UpdateLinkParams, UpdateLinkResult>(param, actComplete);
        }

        /// <summary>
        /// Queues UpdateIconAction with the IconInfo given; actComplete has no default, so callers
        /// pass a callback or an explicit null.
        /// </summary>
        public ITracker<UpdateIconResult> StartUpdateIcon(IconInfo onlineIcon, Action<ITracker<UpdateIconResult>> actComplete)
        {
            // Set the parameters for the operation
            UpdateIconParams param = new UpdateIconParams
            {
                Exchange = this,
                Icon = onlineIcon
            };

            return _backProcessor.Start<UpdateIconAction, UpdateIconParams, UpdateIconResult>(param, actComplete);
        }

        /// <summary>
        /// lstlinks is copied into a new list at call time, so later changes to the caller's
        /// collection do not reach the queued action, and a null sequence throws
        /// ArgumentNullException here before anything is queued. intRating is nullable and
        /// forwarded as is; bPage fills Page.
        /// </summary>
        public ITracker<UpdateLinkRatingResult> StartUpdateLinkRating(IEnumerable<LinkURL> lstlinks, bool bPage,
            int? intRating, Action<ITracker<UpdateLinkRatingResult>> actComplete = null)
        {
            // Set the parameters for the operation
            UpdateLinkRatingParams param = new UpdateLinkRatingParams
            {
                Exchange = this,
                Links = new List<LinkURL>(lstlinks),
                Page = bPage,
                Rating = intRating
            };

            return _backProcessor.Start<UpdateLinkRatingAction, UpdateLinkRatingParams, UpdateLinkRatingResult>(param, actComplete);
        }

        /// <summary>
        /// The parameter named linkUrl is a LinkNote and fills the LinkNote property.
        /// </summary>
        public ITracker<UpdateLinkNoteResult> StartUpdateLinkNote(Linker.Storage.Contract.Model.Composite.LinkNote linkUrl,
            Action<ITracker<UpdateLinkNoteResult>> actComplete)
        {
            // Set the parameters for the operation
            UpdateLinkNoteParams param = new UpdateLinkNoteParams
            {
                Exchange = this,
                LinkNote = linkUrl
            };

            return _backProcessor.Start<UpdateLinkNoteAction, UpdateLinkNoteParams, UpdateLinkNoteResult>(param, actComplete);
        }

        /// <summary>
        /// Both sequences are copied at call time; a null for either throws ArgumentNullException
        /// before queuing. bSet is passed as Set for UpdateLinkTagsAction to interpret.
        /// </summary>
        public ITracker<UpdateLinkTagsResult> StartUpdateLinkTags(IEnumerable<LinkURL> lstlinks,
            IEnumerable<Tag> listTagsSet, bool bSet, Action<ITracker<UpdateLinkTagsResult>> actComplete = null)
        {
            // Set the parameters for the operation
            UpdateLinkTagsParams param = new UpdateLinkTagsParams
            {
                Exchange = this,
                Links = new List<LinkURL>(lstlinks),
                Tags = new List<Tag>(listTagsSet),
                Set = bSet
            };

            return _backProcessor.Start<UpdateLinkTagsAction, UpdateLinkTagsParams, UpdateLinkTagsResult>(param, actComplete);
        }

        /// <summary>
        /// Unlike most methods here, a null lstlinks is accepted: Links stays null instead of
        /// throwing, and the action is left to decide what null means. Otherwise the links are
        /// copied into a new list.
        /// </summary>
        public ITracker<AutoFileLinksResult> StartAutoFileLinks(FilerExecutor filerExecutor, IEnumerable<LinkURL> lstlinks,
            bool manualStart, Action<ITracker<AutoFileLinksResult>> actComplete)
        {
            // Set the parameters for the operation
            AutoFileLinksParams param = new AutoFileLinksParams
            {
                Exchange = this,
                FilerExecutor = filerExecutor,
                Links = lstlinks == null ? null : new List<LinkURL>(lstlinks),
                ManualStart = manualStart
            };

            return _backProcessor.Start<AutoFileLinksAction, AutoFileLinksParams, AutoFileLinksResult>(param, actComplete);
        }

        /// <summary>
        /// The copied link list fills the property named PageIDs; the notes, meta and log deletes
        /// below follow the same pattern.
        /// </summary>
        public ITracker<DeleteLinksTagsResult> StartDeleteLinksTags(IEnumerable<LinkURL> linkUrls,
            Action<ITracker<DeleteLinksTagsResult>> actComplete)
        {
            // Set the parameters for the operation
            DeleteLinksTagsParams param = new DeleteLinksTagsParams
            {
                Exchange = this,
                PageIDs = new List<LinkURL>(linkUrls)
            };

            return _backProcessor.Start<DeleteLinksTagsAction, DeleteLinksTagsParams, DeleteLinksTagsResult>(param, actComplete);
        }

        /// <summary>
        /// Same shape as StartDeleteLinksTags, but queues DeleteLinksNotesAction.
        /// </summary>
        public ITracker<DeleteLinksNotesResult> StartDeleteLinksNotes(IEnumerable<LinkURL> linkUrls,
            Action<ITracker<DeleteLinksNotesResult>> actComplete)
        {
            // Set the parameters for the operation
            DeleteLinksNotesParams param = new DeleteLinksNotesParams
            {
                Exchange = this,
                PageIDs = new List<LinkURL>(linkUrls)
            };

            return _backProcessor.Start<DeleteLinksNotesAction, DeleteLinksNotesParams, DeleteLinksNotesResult>(param, actComplete);
        }

        /// <summary>
        /// Queues DeleteLinksMetaAction, with a copy of the links in PageIDs.
        /// </summary>
        public ITracker<DeleteLinksMetaResult> StartDeleteLinksMeta(IEnumerable<LinkURL> linkUrls,
            Action<ITracker<DeleteLinksMetaResult>> actComplete)
        {
            // Set the parameters for the operation
            DeleteLinksMetaParams param = new DeleteLinksMetaParams
            {
                Exchange = this,
                PageIDs = new List<LinkURL>(linkUrls)
            };

            return _backProcessor.Start<DeleteLinksMetaAction, DeleteLinksMetaParams, DeleteLinksMetaResult>(param, actComplete);
        }

        /// <summary>
        /// Takes ILinkIDEquate items rather than LinkURL, so the copied PageIDs list is typed
        /// ILinkIDEquate.
        /// </summary>
        public ITracker<DeleteLinksContentResult> StartDeleteLinksContent(IEnumerable<ILinkIDEquate> linkUrls,
            Action<ITracker<DeleteLinksContentResult>> actComplete)
        {
            // Set the parameters for the operation
            DeleteLinksContentParams param = new DeleteLinksContentParams
            {
                Exchange = this,
                PageIDs = new List<ILinkIDEquate>(linkUrls)
            };

            return _backProcessor.Start<DeleteLinksContentAction, DeleteLinksContentParams, DeleteLinksContentResult>(param, actComplete);
        }

        /// <summary>
        /// Queues DeleteLinksLogAction, with a copy of the links in PageIDs.
        /// </summary>
        public ITracker<DeleteLinksLogResult> StartDeleteLinksLog(IEnumerable<LinkURL> linkUrls,
            Action<ITracker<DeleteLinksLogResult>> actComplete)
        {
            // Set the parameters for the operation
            DeleteLinksLogParams param = new DeleteLinksLogParams
            {
                Exchange = this,
                PageIDs = new List<LinkURL>(linkUrls)
            };

            return _backProcessor.Start<DeleteLinksLogAction, DeleteLinksLogParams, DeleteLinksLogResult>(param, actComplete);
        }

        /// <summary>
        /// Folders are copied into a new list; a null sequence throws ArgumentNullException before
        /// queuing.
        /// </summary>
        public ITracker<FolderDeleteResult> StartFolderDelete(IEnumerable<Folder> folders, 
            Action<ITracker<FolderDeleteResult>> actComplete)
        {
            // Set the parameters for the operation
            FolderDeleteParams param = new FolderDeleteParams
            {
                Exchange = this,
                Folders = new List<Folder>(folders)
            };

            return _backProcessor.Start<FolderDeleteAction, FolderDeleteParams, 
                FolderDeleteResult>(param, actComplete);
        }

        /// <summary>
        /// A single folder is passed as given; the parameter's capitalised name matches the
        /// property it fills.
        /// </summary>
        public ITracker<FolderUpdateResult> StartFolderUpdate(Folder Folder,
            Action<ITracker<FolderUpdateResult>> actComplete)
        {
            // Set the parameters for the operation
            FolderUpdateParams param = new FolderUpdateParams
            {
                Exchange = this,
                Folder = Folder
            };

            return _backProcessor.Start<FolderUpdateAction, FolderUpdateParams,
                FolderUpdateResult>(param, actComplete);
        }

        /// <summary>
        /// The source is a Folder object while the destination is a path string; both are forwarded
        /// unchanged.
        /// </summary>
        public ITracker<FolderCopyResult> StartFolderCopy(Folder folderCopy, string folderDest,
            Action<ITracker<FolderCopyResult>> actComplete)
        {
            // Set the parameters for the operation
            FolderCopyParams param = new FolderCopyParams
            {
                Exchange = this,
                FolderCopy = folderCopy,
                FolderDest = folderDest
            };

            return _backProcessor.Start<FolderCopyAction, FolderCopyParams,
                FolderCopyResult>(param, actComplete);
        }

        /// <summary>
        /// Same parameters as StartFolderCopy, but queues FolderMoveAction and fills FolderMove in
        /// place of FolderCopy.
        /// </summary>
        public ITracker<FolderMoveResult> StartFolderMove(Folder folderMove, string folderDest,
            Action<ITracker<FolderMoveResult>> actComplete)
        {
            // Set the parameters for the operation
            FolderMoveParams param = new FolderMoveParams
            {
                Exchange = this,
                FolderMove = folderMove,
                FolderDest = folderDest
            };

            return _backProcessor.Start<FolderMoveAction, FolderMoveParams,
                FolderMoveResult>(param, actComplete);
        }

        /// <summary>
        /// The params carry only Exchange, so any data the action needs must come through this
        /// object.
        /// </summary>
        public ITracker<FolderRemoveEmptyResult> StartFolderRemoveEmpty(
            Action<ITracker<FolderRemoveEmptyResult>> actComplete = null)
        {
            // Set the parameters for the operation
            FolderRemoveEmptyParams param = new FolderRemoveEmptyParams
            {
                Exchange = this
            };

            return _backProcessor.Start<FolderRemoveEmptyAction, FolderRemoveEmptyParams,
                FolderRemoveEmptyResult>(param, actComplete);
        }

        /// <summary>
        /// Like StartFolderRemoveEmpty, only Exchange is set.
        /// </summary>
        public ITracker<FolderRemoveDuplicateResult> StartFolderRemoveDuplicate(
            Action<ITracker<FolderRemoveDuplicateResult>> actComplete = null)
        {
            // Set the parameters for the operation
            FolderRemoveDuplicateParams param = new FolderRemoveDuplicateParams
            {
                Exchange = this
            };

            return _backProcessor.Start<FolderRemoveDuplicateAction, FolderRemoveDuplicateParams,
                FolderRemoveDuplicateResult>(param, actComplete);
        }

        /// <summary>
        /// The folders to merge are copied into a list; FolderDest names the merge target as a path
        /// string.
        /// </summary>
        public ITracker<FolderMergeResult> StartFolderMerge(IEnumerable<Folder> foldersMerge, 
            string folderDest, Action<ITracker<FolderMergeResult>> actComplete = null)
        {
            // Set the parameters for the operation
            FolderMergeParams param = new FolderMergeParams
            {
                Exchange = this,
                FoldersMerge = new List<Folder>(foldersMerge),
                FolderDest = folderDest
            };

            return _backProcessor.Start<FolderMergeAction, FolderMergeParams,
                FolderMergeResult>(param, actComplete);
        }

        /// <summary>
        /// Tags are copied into a new list before queuing.
        /// </summary>
        public ITracker<TagDeleteResult> StartTagDelete(IEnumerable<Tag> tags,
            Action<ITracker<TagDeleteResult>> actComplete)
        {
            // Set the parameters for the operation
            TagDeleteParams param = new TagDeleteParams
            {
                Exchange = this,
                Tags = new List<Tag>(tags)
            };

            return _backProcessor.Start<TagDeleteAction, TagDeleteParams,
                TagDeleteResult>(param, actComplete);
        }

        /// <summary>
        /// A single tag is forwarded as given to TagUpdateAction.
        /// </summary>
        public ITracker<TagUpdateResult> StartTagUpdate(Tag tag,
            Action<ITracker<TagUpdateResult>> actComplete)
        {
            // Set the parameters for the operation
            TagUpdateParams param = new TagUpdateParams
            {
                Exchange = this,
                Tag = tag
            };

            return _backProcessor.Start<TagUpdateAction, TagUpdateParams, TagUpdateResult>(param, actComplete);
        }

        /// <summary>
        /// The params and result types are named TagMerges while the action is TagMergeAction. The
        /// tags are copied and strNewName goes to NewName.
        /// </summary>
        public ITracker<TagMergesResult> StartTagMerge(IEnumerable<Tag> tags, string strNewName,
            Action<ITracker<TagMergesResult>> actComplete)
        {
            // Set the parameters for the operation
            TagMergesParams param = new TagMergesParams
            {
                Exchange = this,
                NewName = strNewName,
                Tags = new List<Tag>(tags),
            };

            return _backProcessor.Start<TagMergeAction, TagMergesParams, TagMergesResult>(param, actComplete);
        }

        /// <summary>
        /// Only Exchange is set; actComplete defaults to null.
        /// </summary>
        public ITracker<TagRemoveEmptyResult> StartTagRemoveEmpty(
            Action<ITracker<TagRemoveEmptyResult>> actComplete = null)
        {
            // Set the parameters for the operation
            TagRemoveEmptyParams param = new TagRemoveEmptyParams
            {
                Exchange = this
            };

            return _backProcessor.Start<TagRemoveEmptyAction, TagRemoveEmptyParams, 
                TagRemoveEmptyResult>(param, actComplete);
        }
        /// <summary>
        /// Only Exchange is set. Unlike StartTagRemoveEmpty, the callback has no default, so
        /// callers must supply a value even if it is null.
        /// </summary>
        public ITracker<TagRemoveDuplicateResult> StartTagRemoveDuplicate(
            Action<ITracker<TagRemoveDuplicateResult>> actComplete)
        {
            // Set the parameters for the operation
            TagRemoveDuplicateParams param = new TagRemoveDuplicateParams
            {
                Exchange = this
            };

            return _backProcessor.Start<TagRemoveDuplicateAction, 
                TagRemoveDuplicateParams,
                TagRemoveDuplicateResult>(param, actComplete);
        }


        /// <summary>
        /// sourceSelection is forwarded as Selection alongside a copied list of links; actComplete
        /// defaults to null.
        /// </summary>
        public ITracker<LinksDeleteResult> StartDeleteLinks(SourceSelection sourceSelection,
            IEnumerable<LinkURL> linkUrls, Action<ITracker<LinksDeleteResult>> actComplete = null)
        {
            // Set the parameters for the operation
            LinksDeleteParams param = new LinksDeleteParams
            {
                Exchange = this,
                Selection = sourceSelection,
                Links = new List<LinkURL>(linkUrls)
            };

            return _backProcessor.Start<LinksDeleteAction, LinksDeleteParams, LinksDeleteResult>(param, actComplete);
        }

        /// <summary>
        /// Parameters map to differently named properties: strDestPath goes to FolderDest, linkUrls
        /// to LinksMove and moveLinks to Move. The two paths are both strings and the two flags are
        /// both Boolean, so swapping either pair in a call still compiles and silently changes the
        /// meaning.
        /// </summary>
        public ITracker<LinksMoveFolderResult> StartMoveLinks(string strSourcePath, string strDestPath,
            IEnumerable<LinkURL> linkUrls, Boolean moveLinks, 
            Boolean consolidate,
            Action<ITracker<LinksMoveFolderResult>> actComplete)
        {
            // Set the parameters for the operation
            LinksMoveFolderParams param = new LinksMoveFolderParams
            {
                Exchange = this,
                LinksMove = new List<LinkURL>(linkUrls),
                PathSource = strSourcePath,
                FolderDest = strDestPath,
                Consolidate = consolidate,
                Move = moveLinks
            };

            return _backProcessor.Start<LinksMoveFolderAction, LinksMoveFolderParams, LinksMoveFolderResult>(
                param, actComplete);
        }

        /// <summary>
        /// The links are copied and moveLinks goes to Move for LinksMakeDomainAction.
        /// </summary>
        public ITracker<LinksMakeDomainResult> StartMakeDomainLinks(IEnumerable<LinkURL> linkUrls, Boolean moveLinks,
            Action<ITracker<LinksMakeDomainResult>> actComplete)
        {
            // Set the parameters for the operation
            LinksMakeDomainParams param = new LinksMakeDomainParams
            {
                Exchange = this,
                Links = new List<LinkURL>(linkUrls),
                Move = moveLinks
            };

            return _backProcessor.Start<LinksMakeDomainAction, LinksMakeDomainParams, 
                LinksMakeDomainResult>(param, actComplete);
        }

        /// <summary>
        /// Same shape as StartMakeDomainLinks, but queues LinksMakeOnlineAction.
        /// </summary>
        public ITracker<LinksMakeOnlineResult> StartMakeOnlineLinks(IEnumerable<LinkURL> linkUrls, Boolean moveLinks,
            Action<ITracker<LinksMakeOnlineResult>> actComplete)
        {
            // Set the parameters for the operation
            LinksMakeOnlineParams param = new LinksMakeOnlineParams
            {
                Exchange = this,
                Links = new List<LinkURL>(linkUrls),
                Move = moveLinks
            };

            return _backProcessor.Start<LinksMakeOnlineAction, LinksMakeOnlineParams,
                LinksMakeOnlineResult>(param, actComplete);
        }

       

        /// <summary>
        /// An empty strSourceText is stored as null, so the action sees null for both null and ""
        /// text; for example "" becomes null, while "a" stays "a". sourcePaths is stored as the
        /// array given, not copied.
        /// </summary>
        public ITracker<ImportExtractDirectResult> StartImportExtractDirect(string[] sourcePaths, string strSourceText,
            ImportSource importSource, string targetPath,
            Boolean useSourcePath, Action<ITracker<ImportExtractDirectResult>> actComplete)
        {
            // Set the parameters for the operation
            ImportExtractDirectParams param = new ImportExtractDirectParams
            {
                Exchange = this,
                ImportSource = importSource,
                SourcePaths = sourcePaths,
                SourceText = string.IsNullOrEmpty(strSourceText) ? null : strSourceText,
                TargetPath = targetPath,
                UseSourcePath = useSourcePath
            };

            return _backProcessor.Start<ImportExtractDirectAction, 
                ImportExtractDirectParams, ImportExtractDirectResult>(param, actComplete);
        }

        /// <summary>
        /// The ReadOnlySet is stored as given rather than copied into a new collection; the folder
        /// and tag destinations are passed as raw strings.
        /// </summary>
        public ITracker<ImportUpdateResult> StartImportUpdate(ReadOnlySet<LinkEx> linksSelected, 
            string strDestFolder, string strDestTags,
            Action<ITracker<ImportUpdateResult>> actComplete)
        {
            // Set the parameters for the operation
            ImportUpdateParams param = new ImportUpdateParams
            {
                Exchange = this,
                LinksSelected = linksSelected,
                DestFolder = strDestFolder,
                DestTags = strDestTags
            };

            return _backProcessor.Start<ImportUpdateAction,
                ImportUpdateParams, ImportUpdateResult>(param, actComplete);
        }

        /// <summary>
        /// SelectedLinks stays null when linkUrls is null and is otherwise a copy. bIncludeFolders
        /// fills IncludeSubFolders, while the other two flags fill IncludeTags and IncludeNotes.
        /// </summary>
        public ITracker<ExportResult> StartExport(IEnumerable<LinkURL> linkUrls,
            ExportSource exportSource, string strSourcePath, string strTargetPath,
            ExportFormat exportFormat, Boolean bIncludeFolders,
            Boolean bIncludeTags, Boolean bIncludeNotes, Action<ITracker<ExportResult>> actComplete)
        {
            // Set the parameters for the operation
            ExportParams param = new ExportParams
            {
                Exchange = this,
                SelectedLinks = linkUrls == null ? null : new List<LinkURL>(linkUrls),
                ExportSource = exportSource,
                SourcePath = strSourcePath,
                TargetPath = strTargetPath,
                ExportFormat = exportFormat,
                IncludeSubFolders = bIncludeFolders,
                IncludeTags = bIncludeTags,
                IncludeNotes = bIncludeNotes
            };

            return _backProcessor.Start<ExportAction, ExportParams, ExportResult>(param,
                actComplete);
        }

        /// <summary>
        /// UseSourcePath is fixed to false here, whereas StartImportExtractDirect lets the caller
        /// choose; the collection is stored as given.
        /// </summary>
        public ITracker<ImportDirectResult> StartImportDirect(string strTargetPath, 
            LinkExCollection linkExCollection,
            Action<ITracker<ImportDirectResult>> actComplete = null)
        {
            // Set the parameters for the operation
            ImportDirectParams param = new ImportDirectParams
            {
                Exchange = this,
                LinkSource = linkExCollection,
                TargetPath = strTargetPath,
                UseSourcePath = false
            };

            return _backProcessor.Start<ImportDirectAction, ImportDirectParams, ImportDirectResult>(param,
                actComplete);
        }

        public ITracker<ImportFileSystemResult> StartImportFileSystem(string strTargetPath, 
            string strSource, Action<ITracker<ImportFileSystemResult>> actComplete = null)
        {
            // Set the parameters for the operation
            LocationParser lp = new LocationParser(strTargetPath);
            // Both destinations come from the same LocationParser built on strTargetPath, so one
            // target path string yields both the folder location and the tag location. The raw
            // target path itself is not passed to the action.
            ImportFileSystemParams param = new ImportFileSystemParams
            {
                Exchange = this,
                Source = strSource,
                DestFolder = lp.MakeFoldersLocation(),
                DestTags = lp.MakeTagsLocation()
            };
            
            return _backProcessor.Start<ImportFileSystemAction, ImportFileSystemParams,
                ImportFileSystemResult>(param, actComplete);
        }

        /// <summary>
        /// strSource goes into SourceText and the target path is passed unparsed, unlike in
        /// StartImportFileSystem.
        /// </summary>
        public ITracker<ImportXMLResult> StartImportXML(string strTargetPath, string strSource, 
            Action<ITracker<ImportXMLResult>> actComplete)
        {
            // Set the parameters for the operation
            ImportXMLParams param = new ImportXMLParams
            {
                Exchange = this,
                SourceText = strSource,
                TargetPath = strTargetPath
            };

            return _backProcessor.Start<ImportXMLAction, ImportXMLParams,
                ImportXMLResult>(param, actComplete);
        }

        /// <summary>
        /// strAnchorLocation and textDisposition are forwarded as AnchorLocation and Disposition.
        /// The source text is not normalised, so an empty string stays empty, unlike in
        /// StartImportExtractDirect.
        /// </summary>
        public ITracker<ImportTextResult> StartImportText(string strTargetPath, string strAnchorLocation, string strSource, 
                TextDisposition textDisposition, Action<ITracker<ImportTextResult>> actComplete = null)
        {
            // Set the parameters for the operation
            ImportTextParams param = new ImportTextParams
            {
                Exchange = this,
                AnchorLocation = strAnchorLocation,
                SourceText = strSource,
                Disposition = textDisposition,
                TargetPath = strTargetPath
            };

            return _backProcessor.Start<ImportTextAction, ImportTextParams,
                ImportTextResult>(param, actComplete);
        }

        /// <summary>
        /// The source folder and the destination folder and tags are plain strings forwarded
        /// unchanged.
        /// </summary>
        public ITracker<ConstructBrowserLinksResult> StartConstructBrowserLinks(string sourceFolder, 
            string destFolder, string destTags, Action<ITracker<ConstructBrowserLinksResult>> actComplete)
        {
            // Set the parameters for the operation
            ConstructBrowserLinksParams param = new ConstructBrowserLinksParams
            {
                Exchange = this,
                SourceFolder = sourceFolder,
                DestFolder = destFolder,
                DestTags = destTags
            };

            return _backProcessor.Start<ConstructBrowserLinksAction, 
                ConstructBrowserLinksParams,ConstructBrowserLinksResult>(param, actComplete);
        }

        /// <summary>
        /// There is no list of links here: only the source path and the move flag are queued.
        /// </summary>
        public ITracker<ConstructLocationPushResult> StartConstructLocationPush(string pathSource,
            bool move, Action<ITracker<ConstructLocationPushResult>> actComplete)
        {
            ConstructLocationPushParams param = new ConstructLocationPushParams
            {
                Exchange = this,
                PathSource = pathSource,
                Move = move
            };

            return _backProcessor.Start<ConstructLocationPushAction, ConstructLocationPushParams,
                ConstructLocationPushResult>(param, actComplete);
        }

        /// <summary>
        /// The links are copied into LinksMove, with the source path in PathSource and bMove in
        /// Move.
        /// </summary>
        public ITracker<ConstructLinksPushResult> StartConstructLinksPush(string strSourcePath, 
            IEnumerable<LinkURL> linkUrls, bool bMove, 
            Action<ITracker<ConstructLinksPushResult>> actComplete)
        {
            // Set the parameters
            ConstructLinksPushParams param = new ConstructLinksPushParams
            {
                Exchange = this,
                LinksMove = new List<LinkURL>(linkUrls),
                PathSource = strSourcePath,
                Move = bMove
            };

            return _backProcessor.Start<ConstructLinksPushAction, ConstructLinksPushParams,
                ConstructLinksPushResult>(param, actComplete);

        }

        /// <summary>
        /// Mirrors StartConstructLinksPush, but a destination path fills PathDest in place of a
        /// source path.
        /// </summary>
        public ITracker<ConstructLinksPullResult> StartConstructLinksPull(string strDestPath, 
            IEnumerable<LinkURL> linkUrls, bool bMove, 
            Action<ITracker<ConstructLinksPullResult>> actComplete)
        {
            // Set the parameters
            ConstructLinksPullParams param = new ConstructLinksPullParams
            {
                Exchange = this,
                LinksMove = new List<LinkURL>(linkUrls),
                PathDest = strDestPath,
                Move = bMove
            };

            return _backProcessor.Start<ConstructLinksPullAction, ConstructLinksPullParams,
                ConstructLinksPullResult>(param, actComplete);
        }
        #endregion Exchange Functions
    }
}
