using System.Collections.Generic;
using WelmeLio.Core.Text.Extensions;

namespace Linker.Engine.Navigation
{
    /// <summary>
    /// I am a simple breakdown of a tag path. If the first character starts with #, it
    ///     will be treated as a tag.  Tags will be split on the | character.
    /// </summary>
    public class TagPath
    {
        private readonly HashSet<string> _setTags = new HashSet<string>();


        public TagPath()
        {

        }


        public TagPath( string strTagPath )
        {
            ParseTags( strTagPath );
        }


        public HashSet<string> Tags
        { get { return _setTags; } }



        /// <summary>
        /// Parsed tags are added to the ones already held, and duplicates collapse in the set.
        /// </summary>
        public void AddPath( string strTagPath )
        {
            ParseTags( strTagPath );
        }


        public bool HasTags
        { get { return _setTags.Count > 0; } }



        private void ParseTags( string strTagPath )
        {
            if ( string.IsNullOrEmpty( strTagPath ) )
                return;

            string strName;
            List<string> listLocations = new List<string>( Search.CleanSplit( strTagPath, new string[] { "|", "," }, new char[] { ' ', '\t', '\r', '\n' } ) );

            foreach ( string strLoc in listLocations )
            {
                if ( strLoc.StartsWith( "#" ) )
                {
                    strName = strLoc.TrimStart( new char[] { '#' } );
                }
                else
                {
                    strName = strLoc;
                }

                if ( !string.IsNullOrEmpty( strName ) )
                {
                    _setTags.Add( strName );
                }
            }
        }
    }
}
