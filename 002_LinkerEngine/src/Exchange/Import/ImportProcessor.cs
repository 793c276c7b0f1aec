/*
 * Writes imported LinkEx records into the link store. Each parsable URL is opened or created,
 * updated and saved, then gets an optional note, a log entry, placement in a destination folder
 * and its tags. The constructor resolves the destination folder target, the destination tag list
 * and a tag writer once, and these are reused for every link of a batch. The batch method walks
 * the links under a monitor, and the static overload only builds a processor and runs that method.
 */
using System;
using System.Collections.Generic;
using Linker.Engine.Exchange.Import.Common;
using Linker.Engine.Exchange.Import.Target;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Helper;
using Linker.Engine.Mapper;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Location;

namespace Linker.Engine.Exchange.Import
{
    public class ImportProcessor 
    {
        private IWebLynxStorage _linkerStorage;
        private string _strDestPath;
        private string _strDestTags;

        private DataTarget _dataTargetFolder;
        private TagPath _tagPath;

        private TagWriter _tagWriter;

        public ImportProcessor(IWebLynxStorage linkerStorage, string strDestPath, string strDestTags)
        {
            _linkerStorage = linkerStorage;
            _strDestPath = strDestPath;
            _strDestTags = strDestTags;

            // This can resolve to null, in which case links are stored and tagged but not filed
            // into any folder.
            _dataTargetFolder = ExchangeProcessor.ResolveDataTarget(_linkerStorage,_strDestPath);
            _tagPath = new TagPath(_strDestTags);

            _tagWriter = new TagWriter(_linkerStorage);

        }

        public IWebLynxStorage LinkerStorage => _linkerStorage;
        public string DestPath => _strDestPath;
        public string DestTags => _strDestTags;

        public static int UpdateDataStore(IMonitor monitor, IWebLynxStorage linkerStorage, IEnumerable<LinkEx> enumLinks, string strDestPath, string strDestTags, bool bUseSourcePath)
        {
            ImportProcessor importProcessor = new ImportProcessor(linkerStorage, strDestPath, strDestTags);
            return importProcessor.UpdateDataStore(monitor, enumLinks, bUseSourcePath);
        }

        public int UpdateDataStore(IMonitor monitor, IEnumerable<LinkEx> enumLinks, bool bUseSourcePath)
        {
            int iCountLoaded = 0;

            foreach (LinkEx linkEx in enumLinks)
            {
                // Stopping the monitor ends the loop early. Links already stored stay stored, and
                // the returned count covers only those.
                if (!monitor.Running)
                    break;

                monitor.SetMessageTemplate($"Importing: {linkEx.PageURL}");
                // Progress is the number stored so far and is reported before each link, so the
                // final link shows only in the returned count.
                monitor.UpdateProgress(iCountLoaded);

                if (UpdateDataStore(linkEx, bUseSourcePath))
                    iCountLoaded++;
            }

            monitor.SetMessageTemplate("Processed");
            return iCountLoaded;
        }

        public bool UpdateDataStore(LinkEx linkEx, bool bUseSourcePath)
        {
            if (linkEx == null)
                return false;

            ILinkStorage linkStorage = _linkerStorage.LinkEditStorage;
            LinkURL linkUrl;
            LinkEdit linkEdit;

            bool bAdded = false;
            string strLogSource = null;

            // An unparsable URL leaves linkEdit null, and the method returns false without
            // touching storage.
            linkUrl = LinkURL.TryParse(linkEx.PageURL);
            if (linkUrl != null)
            {
                // bAdded records whether the link was created here, which later selects the Added
                // or Change log entry.
                linkEdit = linkStorage.OpenCreateLink(linkUrl, out bAdded);
                linkEx.UpdateLink(linkEdit);
            
                LinkEditMapper.SyncOfflineInformation(linkEdit, false);
                linkStorage.SaveLink(linkEdit);
            } else {
                linkEdit = null;
            }

            if (linkEdit != null)
            {
                if (linkEx.HasMeta)
                {
                    // A non-empty PageNote value is appended to the stored note, and a new note is
                    // created when the link has none yet.
                    string strNote = linkEx.MetaData.GetValue(MetaID.PageNote, string.Empty);
                    if (!string.IsNullOrEmpty(strNote))
                    {
                        PageNote pageNote = linkStorage.FetchNote(linkEdit);
                        if (pageNote == null)
                            pageNote = new PageNote(linkEdit);

                        pageNote.AppendToNote(strNote);
                        _linkerStorage.LinkEditStorage.UpdateNote(pageNote);
                    }

                    strLogSource = linkEx.MetaData.GetValue(MetaID.Source, string.Empty);
                }

                // The source name comes only from the Source metadata. Without it the log falls
                // back to "external".
                if (string.IsNullOrEmpty(strLogSource))
                    strLogSource = "external";

                if (bAdded)
                {
                    linkStorage.AddLog(linkEdit, LogType.Added, $"Added from '{strLogSource}'");
                } else {
                    linkStorage.AddLog(linkEdit, LogType.Change, $"Update from '{strLogSource}'");
                }

                // Check if an destination folder was specified
                if (_dataTargetFolder != null)
                {
                    // With bUseSourcePath and folders present, the link is added once for each
                    // folder string passed to MoveTo. Otherwise MoveTo receives an empty string
                    // and the link is added once.
                    if (bUseSourcePath && linkEx.HasFolders)
                    {
                        foreach (string strPath in linkEx.Folders)
                        {
                            _dataTargetFolder.MoveTo(strPath);

                            _dataTargetFolder.LinkViewStorage.AddLink(linkEdit);
                        }
                    } else {
                        _dataTargetFolder.MoveTo(string.Empty);

                        _dataTargetFolder.LinkViewStorage.AddLink(linkEdit);
                    }
                }                

                // Add tags - both specified ones and imported ones.
                // Check if there are destination tags to apply
                if (_tagPath.HasTags)
                    linkEx.Tags.Add(_tagPath.Tags);

                // Check if there are source tags to apply
                if (linkEx.HasTags)
                {
                    // Destination tags were appended to the incoming LinkEx itself, so they count
                    // here and stay on the caller's object. The link's existing tag IDs seed the
                    // set, so its current tags are kept and a repeated name adds no second ID.
                    HashSet<Guid> setTagIDs = _tagWriter.GetLinkTags(linkEx.LinkUrl);

                    // Update the tags
                    foreach (string strTag in linkEx.Tags)
                        setTagIDs.Add(_tagWriter.GetTag(strTag, true).ID);

                    _tagWriter.UpdateLinkTags(linkEx.LinkUrl, setTagIDs);
                }                

                // True means the link was stored, whether it was new or updated.
                return true;
            }

            return false;
        }
    }
}
