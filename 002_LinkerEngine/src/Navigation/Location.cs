/*
 * Turns a location string into the objects a view needs. It runs LocationParser, walks each folder
 * path with a TreeNavigator on the storage's folder tree, looks up or creates each tag, and keeps
 * one open type and the special folder name. Content then picks one kind of view in a fixed order:
 * Folder, Open, Tags, Construct. CreateUpdateStorage asks the storage for the matching view
 * update. With bCreate set, missing folders and tags are made while parsing; all of this happens
 * once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Structure.Extras;

namespace Linker.Engine.Navigation
{
    /// <summary>
    /// I am a abction path or location of where to display data.
    /// </summary>
    public class Location
    {
        private readonly IWebLynxStorage _linkerStorage;
        private readonly bool _bCreate;

        /// <summary>
        /// Each set stays null until its first item is added, and the Have methods allow for that.
        /// </summary>
        private HashSet<Tag> _setTags;
        private HashSet<Folder> _setFolders;

        private OpenType? _openType;

        private string _specialFolderID;

        /// <summary>
        /// Built only when there are folder paths or nothing parseable; its current location is the
        /// last folder reached.
        /// </summary>
        private TreeNavigator<Guid, Folder> _treeNavigator;



        public Location( IWebLynxStorage linkerStorage, string strLocation, bool bCreate )
        {
            _linkerStorage = linkerStorage;
            _bCreate = bCreate;

            ParseLocation( strLocation );
        }


        public HashSet<Tag> Tags
        { get { return _setTags; } }


        public HashSet<Folder> Folders
        { get { return _setFolders; } }

        public TreeNavigator<Guid, Folder> FolderNavigator
        { get { return _treeNavigator; } }


        public string FolderPath
        {
            get 
            {
                // Null when no navigator was made.
                return _treeNavigator?.MakePath();
            }
        }


        public OpenType? Open
        { get { return _openType; } }


        public ViewType Content
        {
            get 
            {
                // Folder wins over everything else: "docs|#work" is a Folder view, and its tags do
                // not pick the update storage.
                if ( HaveFolder() )
                    return ViewType.Folder;

                if ( HaveOpen() )
                    return ViewType.Open;

                if ( HaveTags() )
                    return ViewType.Tags;

                if ( HaveConstruct() )
                    return ViewType.Construct;

                return ViewType.Unknown;
            }
        }


        public bool HaveTags()
        {
            return _setTags != null && _setTags.Count > 0;
        }

        public bool HaveFolders()
        {
            return _setFolders != null && _setFolders.Count > 0;
        }


        public bool HaveFolder()
        {
            // Checks the navigator rather than the folder set, so the result reflects where the
            // last MoveTo ended.
            return _treeNavigator != null && _treeNavigator.Location != null;
        }

        public bool HaveOpen()
        {
            return _openType.HasValue;
        }

        public bool HaveConstruct()
        {
            return !string.IsNullOrEmpty( _specialFolderID ) && _specialFolderID == LocationParser.CONST_NAME_VIEW_CON;
        }


        /// <summary>
        /// Returns null when Content is Unknown, for example when folder paths left the navigator
        /// without a location and nothing else was parsed.
        /// </summary>
        public ILinkViewUpdate CreateUpdateStorage()
        {
            switch ( Content )
            {
                case ViewType.Tags:
                    return _linkerStorage.CreateLinkViewUpdateTags( _setTags );

                case ViewType.Folder:
                    // Uses the navigator's current location, so with several folder paths only the
                    // last one reached is updated.
                    return _linkerStorage.CreateLinkViewUpdateFolder( _treeNavigator.Location );

                case ViewType.Open:
                    return _linkerStorage.CreateLinkViewUpdateOpen( _openType.GetValueOrDefault() );

                case ViewType.Construct:
                    return _linkerStorage.CreateLinkViewUpdateConstruct();

                default:
                    return null;
            }
        }


        /// <summary>
        /// Sets are either tags or a folder.  Tags start with a pound.
        /// </summary>
        private void ParseLocation( string strLocation )
        {
            LocationParser parser = new LocationParser( strLocation );

            if ( parser.Content == ViewType.Unknown )
            {
                //
                //  Default action is show the home folder & children.
                //
                CheckNavigator();
                // Nothing else is parsed in this case, because an Unknown result means there are
                // no tags, open types or construct view to add.
                _treeNavigator.MoveTo( string.Empty, _bCreate );
                return;
            }

            if ( parser.HaveFolders() )
            {
                CheckNavigator();

                foreach ( string strPath in parser.FolderPaths )
                {
                    _treeNavigator.MoveTo( strPath, _bCreate );
                    // Only paths that leave the navigator on a folder are added; the others are
                    // skipped without error.
                    if ( _treeNavigator.Location != null )
                    {
                        // This just adds the most current location when moving through the path. 
                        // Not to be confused with 
                        //  _treeNavigator.Location = The current  location 
                        CheckFolders();
                        _setFolders.Add( _treeNavigator.Location );
                    }
                }
            }

            if ( parser.HaveOpenTypes() )
            {
                // Only one open type is kept: whichever the parser's set yields first.
                _openType = parser.OpenTypes.FirstOrDefault();
            }

            if ( parser.HaveTags() )
            {
                foreach ( string strTagName in parser.Tags )
                {
                    // Tags here go straight to the storage's tag list and are not counted as new
                    // anywhere.
                    Tag tag = _linkerStorage.TagStorage.FindItem( strTagName );
                    if ( tag == null && _bCreate )
                    {
                        tag = Tag.Create( strTagName, Shared.DisplayColorCollection.Instance.GetRandomColor() );
                        _linkerStorage.TagStorage.AddItem( tag );
                    }

                    if ( tag != null )
                    {
                        CheckTags();
                        _setTags.Add( tag );
                    }
                }
            }

            // The parser keeps no special name other than "CON", so this is set only for the
            // construct view.
            if ( parser.HaveSpecialFolder() )
            {
                _specialFolderID = parser.SpecialFolder;
            }
        }


        private void CheckTags()
        {
            if ( _setTags == null )
            {
                _setTags = new HashSet<Tag>();
            }
        }

        private void CheckFolders()
        {
            if ( _setFolders == null )
            {
                _setFolders = new HashSet<Folder>();
            }
        }


        private void CheckNavigator()
        {
            if ( _treeNavigator == null )
            {
                _treeNavigator = new TreeNavigator<Guid, Folder>( _linkerStorage.FolderStorage, Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath );
            }
        }


        /// <summary>
        /// Builds a folder whose parent is the navigator's current location and whose depth is the
        /// navigator's current depth.
        /// </summary>
        private Folder CreateFolder( TreeNavigator<Guid, Folder> treeNavigator, string strName )
        {
            Folder folder = Folder.Create( treeNavigator.Location.ID, strName );
            folder.Depth = treeNavigator.Depth;

            return folder;
        }
    }
}
