/*
 * Writes imported links into a folder tree by steering a TreeNavigator over the storage's folders
 * as the import calls MoveTo, Enter and Exit. Whenever the navigator lands on a different folder,
 * the cached link view is dropped, so the next LinkViewStorage read opens a view for that folder.
 * MoveTo paths are taken below a root path fixed at construction.
 */
using System;

using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;

using WelmeLio.Core.Data.Model.Structure.Extras;

namespace Linker.Engine.Exchange.Import.Target
{
    public class DataTargetFolder : DataTarget
    {
        private readonly TreeNavigator<Guid, Folder> _treeNavigator;
        private Folder _folderTarget;
        private readonly string _strRootPath;

        public DataTargetFolder(IWebLynxStorage docCurrent, string strRootPath)
            : base(docCurrent)
        {
            // The navigator gets the home folder to start from, CreateFolder to build folders and
            // FolderHelper.CleanFolderPath to clean path text.
            _treeNavigator = new TreeNavigator<Guid, Folder>(LinkerStorage.FolderStorage, Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);
            _treeNavigator.MoveTo(strRootPath);
            _folderTarget = _treeNavigator.Location;
            // The root is kept as the navigator's own path string so MoveTo can prefix it later.
            _strRootPath = _treeNavigator.MakePath();
        }

        public DataTargetFolder(IWebLynxStorage docCurrent, TreeNavigator<Guid, Folder> treeNavigator)
            : base(docCurrent)
        {
            // Works on the Clone of the given navigator, not on the navigator itself.
            _treeNavigator = treeNavigator.Clone();
            _folderTarget = _treeNavigator.Location;
            _strRootPath = _treeNavigator.MakePath();
        }

        public Folder FolderTarget
        {
            get { return _folderTarget; }
        }

        public override bool MoveTo(string strFolderPath)
        {
            // The navigator moves from home, so the path is taken below the root folder.
            Folder folderMoveTo = _treeNavigator.MoveTo(_strRootPath + "/" + strFolderPath);

            if (!object.Equals(_folderTarget, folderMoveTo)) // Only close things if something will actually change
            {
                _folderTarget = folderMoveTo;
                CloseLinkViewStorage();
            }

            // Returns false whether or not the folder changed.
            return false;
        }

        public override bool Enter(string strFolderPath)
        {
            Folder folderEntered = _treeNavigator.Enter(strFolderPath);

            if (!object.Equals(_folderTarget, folderEntered)) // Only close things if something will actually change
            {
                _folderTarget = folderEntered;
                CloseLinkViewStorage();
            }

            return false;
        }

        public override bool Exit()
        {
            Folder folderExited = _treeNavigator.Exit();

            if (!object.Equals(_folderTarget, folderExited)) // Only close things if something will actually change
            {
                _folderTarget = folderExited;
                CloseLinkViewStorage();
            }

            return false;
        }

        public override void Close()
        {
            // After Close, FolderTarget is null and the navigator is cleared.
            _treeNavigator.Clear();
            _folderTarget = null;
            base.Close();
        }

        protected override ILinkViewUpdate OpenLinkViewStorage()
        {
            // Opened lazily through LinkViewStorage for the folder current at that moment.
            return LinkerStorage.CreateLinkViewUpdateFolder(_folderTarget);
        }

        /// <summary>
        /// Handed to the navigator; it builds a folder named strName under the navigator's current
        /// location, with the navigator's depth.
        /// </summary>
        private Folder CreateFolder(TreeNavigator<Guid, Folder> treeNavigator, string strName)
        {
            Folder folder = Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;
            return folder;
        }
    }
}
