/*
 * Applies one folder operation with a fixed list of folder names to each matching link: names are
 * resolved to folder IDs in the current location, which are then added to, replace, are subtracted
 * from, or clear the link's folder set.
 */
using Linker.Engine.AutoFile.Rules;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Model;
using System;
using System.Collections.Generic;

namespace Linker.Engine.AutoFile.RuleProcessors
{
    public class Processor_LinkMove :
        Processor_Base
    {
        readonly HashSet<string> _foldersFile;
        readonly FolderOperation _folderOperation;

        public Processor_LinkMove(Rule_LinkMove rbBuild) : base(rbBuild)
        {
            // Copying into a set drops duplicate names.
            _foldersFile = new HashSet<string>(rbBuild.FoldersFile);
            _folderOperation = rbBuild.Operation;

            Initialize();
        }

        void Initialize()
        {
        }

        public override void ApplyFilling(ContextLocation contextLocation, ContextLink contextLink)
        {
            HashSet<Guid> tagIDs = ResolveFolderIDs(contextLocation);

            switch (_folderOperation)
            {
                case FolderOperation.CopyTo:
                    contextLink.LinkFolders.UnionWith(tagIDs);
                    break;

                // Replaces the whole set, e.g. folders {A, B} with target {C} become {C}.
                case FolderOperation.MoveTo:
                    contextLink.LinkFolders.Clear();
                    contextLink.LinkFolders.UnionWith(tagIDs);
                    break;

                case FolderOperation.RemoveFrom:
                    // Only IDs that resolved are subtracted; other folders on the link stay.
                    contextLink.LinkFolders.ExceptWith(tagIDs);
                    break;

                case FolderOperation.RemoveAll:
                    contextLink.LinkFolders.Clear();
                    break;
            }
        }

        HashSet<Guid> ResolveFolderIDs(ContextLocation contextLocation)
        {
            HashSet<Guid> tagIDs = new HashSet<Guid>();
            // Lookups pass create as true except for RemoveFrom; any name that resolves to null
            // adds no ID.
            bool bCreate = _folderOperation != FolderOperation.RemoveFrom;

            foreach (var tagName in _foldersFile)
            {
                Folder tag = contextLocation.GetFolder(tagName, bCreate);

                if (tag != null)
                {
                    tagIDs.Add(tag.ID);
                }
            }

            return (tagIDs);
        }
    }
}
