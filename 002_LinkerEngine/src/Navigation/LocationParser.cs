/*
 * Splits a location string on '|' into segments and sorts each one by its leading character.
 * "#name" is a tag, "{CON}" is the construct view, "[Name]" is an open type, and anything else is
 * a folder path. Results go into separate sets, so duplicates collapse and the order between kinds
 * is lost. Content reports one kind of view, with folders taking priority, and the Make methods
 * turn each set back into segment text. For example, "#work|[Deleted]|/docs/notes/" gives the tag
 * "work", the open type Deleted and the folder "docs/notes", and Content is Folder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Linker.Storage.Contract.Interface.Storage;
using WelmeLio.Core.Text.Extensions;

namespace Linker.Engine.Navigation
{
    /// <summary>
    /// I have known context workspace locations.  They start with specific
    ///     non-alpha special characters.  These are used to build views of the
    ///     workspace.
    /// </summary>
    public class LocationParser
    {
        /// <summary>
        /// SourceSelection and Location also use this to build and test the construct path, so
        /// changing it affects both.
        /// </summary>
        public const string CONST_NAME_VIEW_CON = "CON";

        /// <summary>
        /// Sets stay null until their first item is added; the Have methods treat null as empty.
        /// </summary>
        private HashSet<string> _setTags;
        private HashSet<string> _setFolderPaths;

        private HashSet<OpenType> _setOpenTypes;

        private string _specialFolder;



        public LocationParser( string strLocation )
        {
            ParseLocation( strLocation );
        }


        public HashSet<string> Tags
        { get { return _setTags; } }

        public HashSet<string> FolderPaths
        { get { return _setFolderPaths; } }


        public HashSet<OpenType> OpenTypes
        { get { return _setOpenTypes; } }


        public string SpecialFolder
        { get { return _specialFolder; } }



        public ViewType Content
        {
            get
            {
                if ( HaveFolders() )
                    return ViewType.Folder;

                if ( HaveOpenTypes() )
                    return ViewType.Open;

                if ( HaveTags() )
                    return ViewType.Tags;

                if ( HaveConstruct() )
                    return ViewType.Construct;

                return ViewType.Unknown;
            }
        }


        /// <summary>
        /// Paths are joined with '|' and no prefix, so "docs/notes" and "a" give "docs/notes|a",
        /// which parses back to the same folder set.
        /// </summary>
        public string MakeFoldersLocation()
        {
            if ( !HaveFolders() )
                return string.Empty;

            StringBuilder sbLocation = new StringBuilder();

            foreach ( string strPath in _setFolderPaths )
            {
                if ( sbLocation.Length > 0 )
                    sbLocation.Append( '|' );

                sbLocation.Append( strPath );
            }

            return sbLocation.ToString();
        }


        /// <summary>
        /// Each open type is written as its enum name in brackets, which the case-insensitive parse
        /// below reads back to the same value.
        /// </summary>
        public string MakeOpenTypesLocation()
        {
            if ( !HaveOpenTypes() )
                return string.Empty;

            StringBuilder sbLocation = new StringBuilder();

            foreach ( OpenType openType in _setOpenTypes )
            {
                if ( sbLocation.Length > 0 )
                    sbLocation.Append( '|' );

                sbLocation.Append( '[' );
                sbLocation.Append( openType );
                sbLocation.Append( ']' );
            }

            return sbLocation.ToString();
        }

        public string MakeTagsLocation()
        {
            if ( !HaveTags() )
                return string.Empty;

            StringBuilder sbLocation = new StringBuilder();

            foreach ( string strName in _setTags )
            {
                if ( sbLocation.Length > 0 )
                    sbLocation.Append( '|' );

                sbLocation.Append( '#' );
                sbLocation.Append( strName );
            }

            return sbLocation.ToString();
        }


        /// <summary>
        /// In practice this is always "{CON}", since parsing keeps no other special name.
        /// </summary>
        public string MakeSpecialFolderLocation()
        {
            if ( !HaveSpecialFolder() )
                return string.Empty;

            StringBuilder sbLocation = new StringBuilder();

            sbLocation.Append( '{' );
            sbLocation.Append( _specialFolder );
            sbLocation.Append( '}' );

            return sbLocation.ToString();
        }



        public bool HaveTags()
        {
            return _setTags != null && _setTags.Count > 0;
        }

        public bool HaveFolders()
        {
            return _setFolderPaths != null && _setFolderPaths.Count > 0;
        }


        public bool HaveOpenTypes()
        {
            return _setOpenTypes != null && _setOpenTypes.Count > 0;
        }


        public bool HaveSpecialFolder()
        {
            return !string.IsNullOrEmpty( _specialFolder );
        }

        public bool HaveConstruct()
        {
            // This is the same test as comparing against CONST_NAME_VIEW_CON.
            return !string.IsNullOrEmpty( _specialFolder ) && _specialFolder == "CON";
        }


        private void ParseLocation( string strLocation )
        {
            if ( string.IsNullOrEmpty( strLocation ) )
                return;

            // Space, tab, CR and LF are passed as the characters to clean from each piece; after
            // that, a segment is classified only by its first and last characters.
            List<string> listLocations = new List<string>( Search.CleanSplit( strLocation, new string[] { "|" }, new char[] { ' ', '\t', '\r', '\n' } ) );

            foreach ( string strLoc in listLocations )
            {
                if ( strLoc.StartsWith( "#" ) )
                {
                    // Every leading '#' is removed, so "##a" becomes the tag "a", and a bare "#"
                    // yields nothing and is dropped.
                    string strTag = strLoc.TrimStart( new char[] { '#' } );
                    if ( !string.IsNullOrEmpty( strTag ) )
                    {
                        CheckTags();
                        _setTags.Add( strTag );
                    }
                    continue;
                }

                if ( strLoc.StartsWith( "{" ) && strLoc.EndsWith( "}" ) )
                {
                    // Trim removes every leading and trailing brace, so "{{CON}}" also matches;
                    // any name other than CON is ignored.
                    string strViewName = strLoc.Trim( new char[] { '{', '}' } );
                    switch ( strViewName )
                    {
                        case CONST_NAME_VIEW_CON:
                            _specialFolder = strViewName;
                            break;
                        default:
                            break;
                    }
                    continue;
                }

                if ( strLoc.StartsWith( "[" ) && strLoc.EndsWith( "]" ) )
                {
                    OpenType objOpenType;
                    // The parse ignores case, so "[deleted]" works, and a name that does not parse
                    // is dropped silently; numeric text such as "[2]" also parses, as
                    // Enum.TryParse allows.
                    if ( Enum.TryParse<OpenType>( strLoc.Trim( new char[] { '[', ']' } ), true, out objOpenType ) )
                    {
                        CheckOpenTypes();
                        _setOpenTypes.Add( objOpenType );
                    }
                    continue;
                }

                //
                //  No special characters.  This should be a path to a folder.
                //
                string strPath = strLoc.Trim( new char[]{ '\\', '/' } );
                // Slashes of either kind are trimmed from both ends, so "/docs/" becomes "docs"
                // and a bare "/" is discarded; an unclosed "{x" or "[x" also ends up here as a
                // folder path.
                if ( !string.IsNullOrEmpty( strPath ) )
                {
                    CheckFolders();
                    _setFolderPaths.Add( strPath );
                }
            }
        }


        /// <summary>
        /// The set is created only when needed, so it stays null until a tag is found, and the Have
        /// methods read that null as absence.
        /// </summary>
        private void CheckTags()
        {
            if ( _setTags == null )
            {
                _setTags = new HashSet<string>();
            }
        }


        private void CheckFolders()
        {
            if ( _setFolderPaths == null )
            {
                _setFolderPaths = new HashSet<string>();
            }
        }


        private void CheckOpenTypes()
        {
            if (_setOpenTypes == null )
            {
                _setOpenTypes = new HashSet<OpenType>();
            }
        }
    }
}
