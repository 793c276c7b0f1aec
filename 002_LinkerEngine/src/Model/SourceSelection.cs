/*
 * Describes what a view shows: the construct view, a folder, a set of tags or an open type. Each
 * constructor fixes the view type and builds a selection path in the segment syntax LocationParser
 * reads: "{CON}", "#a|#b" or "[Name]". The folder constructor is the exception and takes its path
 * from the caller. Equality and hashing use only the view type and that path, so selections built
 * separately for the same place compare equal. DisplayName is a separate, human-readable label.
 */
using System.Collections.Generic;
using System.Text;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;


namespace Linker.Engine.Model
{
    public class SourceSelection
    {
        private readonly List<Tag> _tagsDisplay;
        private readonly Folder _folderDisplay;

        private readonly OpenType? _openType;

        private readonly string _selectionPath;

        private readonly ViewType _viewType;


        /// <summary>
        /// The parameterless form is the construct view, with path "{CON}".
        /// </summary>
        public SourceSelection()
        {
            _selectionPath = MakeViewPath();
            _viewType = ViewType.Construct;
        }


        /// <summary>
        /// DisplayName later reads folderDisplay.ID, so it must be non-null for a folder view;
        /// folderPath becomes the selection path unchanged.
        /// </summary>
        public SourceSelection( Folder folderDisplay, string folderPath )
        {
            _folderDisplay = folderDisplay;
            _selectionPath = folderPath;

            _viewType = ViewType.Folder;
        }


        /// <summary>
        /// The tags are copied into a new list that keeps order and duplicates; tags a and b give
        /// the path "#a|#b".
        /// </summary>
        public SourceSelection( IEnumerable<Tag> tagsDisplay )
        {
            _tagsDisplay = new List<Tag>( tagsDisplay );

            _selectionPath = MakeViewPath( _tagsDisplay );
            _viewType = ViewType.Tags;
        }


        public SourceSelection( OpenType openType )
        {
            _openType = openType;

            _selectionPath = MakeViewPath( openType );

            _viewType = ViewType.Open;
        }


        public ViewType SourceType
        { get { return _viewType; } }


        public string DisplayName
        {
            get
            {
                // Tag labels are joined with ", " rather than the path's "|", so tags a and b show
                // as "#a, #b".
                switch ( _viewType )
                {
                    case ViewType.Construct:
                        return "Landing Zone";

                    case ViewType.Folder:
                        // Only the folder whose ID is the empty Guid is labelled "Home"; any other
                        // folder shows its selection path.
                        return _folderDisplay.ID == System.Guid.Empty
                            ? "Home"
                            : _selectionPath;

                    case ViewType.Open:
                        if ( _openType != null )
                        {
                            StringBuilder sbViewType = new StringBuilder();
                            // Appending the nullable enum writes its member name, and underscores
                            // in that name then become spaces.
                            sbViewType.Append( _openType );
                            sbViewType.Replace( '_', ' ' );

                            return sbViewType.ToString();
                        }
                        break;

                    case ViewType.Tags:
                        if ( _tagsDisplay != null )
                        {
                            StringBuilder sbDisplay = new StringBuilder();

                            foreach ( Tag tag in _tagsDisplay )
                            {
                                if ( sbDisplay.Length > 0 )
                                    sbDisplay.Append( ", " );

                                sbDisplay.Append( "#" );
                                sbDisplay.Append( tag.Name );
                            }

                            return sbDisplay.ToString();
                        }
                        break;
                }

                // Reached for any view type without a case above, and for Open or Tags when their
                // field is null.
                return "Unknown";
            }
        }



        public Folder Folder
        { get { return _folderDisplay; } }

        public List<Tag> Tags
        { get { return _tagsDisplay; } }


        public OpenType? OpenType
        { get { return _openType; } }

        public string SelectionPath
        { get { return _selectionPath; } }


        public bool IsPerminentDelete
        {
            get
            {
                // True only for an Open view on the Deleted type; every other view gives false.
                return _viewType != ViewType.Open
                    ? false
                    : _openType.GetValueOrDefault() == Storage.Contract.Interface.Storage.OpenType.Deleted;
            }
        }


        #region equatable


        protected bool Equals( SourceSelection other )
        {
            // String == is ordinal, so two paths that differ only by letter case are different
            // selections.
            return _viewType == other._viewType && _selectionPath == other._selectionPath;
        }


        public override bool Equals( object obj )
        {
            if ( ReferenceEquals( null, obj ) )
                return false;

            if ( ReferenceEquals( this, obj ) )
                return true;

            if ( obj.GetType() != this.GetType() )
                return false;

            return Equals( (SourceSelection)obj );
        }


        public override int GetHashCode()
        {
            unchecked
            {
                // The view type is scaled by 397 before the XOR so it is mixed into the path hash;
                // an equal type and path always give the same hash, in line with Equals.
                return ( ( (int)_viewType ) * 397 ) ^ _selectionPath.GetHashCode();
            }
        }


        #endregion


        /// <summary>
        /// An empty tag list gives an empty path.
        /// </summary>
        private string MakeViewPath( List<Tag> tagsDisplay )
        {
            StringBuilder sbViewPath = new StringBuilder();

            foreach ( Tag tag in tagsDisplay )
            {
                if ( sbViewPath.Length > 0 )
                    sbViewPath.Append( "|" );

                sbViewPath.Append( "#" );
                sbViewPath.Append( tag.Name );
            }

            return sbViewPath.ToString();
        }


        private string MakeViewPath( OpenType viewType )
        {
            StringBuilder sbViewPath = new StringBuilder();

            sbViewPath.Append( "[" );
            sbViewPath.Append( viewType );
            sbViewPath.Append( "]" );

            return sbViewPath.ToString();
        }


        /// <summary>
        /// The path uses the same constant LocationParser matches, so parsing it back gives
        /// ViewType.Construct.
        /// </summary>
        private string MakeViewPath()
        {
            StringBuilder sbViewPath = new StringBuilder();

            sbViewPath.Append( "{" );
            sbViewPath.Append( LocationParser.CONST_NAME_VIEW_CON );
            sbViewPath.Append( "}" );

            return sbViewPath.ToString();
        }
    }
}
