/*
 * Holds a fixed set of search criteria: text, an optional online state, rating bounds, and tags to
 * include and exclude. It also gives the set a display name and value equality. Tag sequences are
 * copied into hash sets at construction, so duplicates collapse and later changes to the caller's
 * sequences do not reach the filter. Equality and hashing look only at the include set. Two
 * filters that differ only in search text, state, ratings or excluded tags therefore compare
 * equal.
 */
using System.Collections.Generic;
using System.Text;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;

namespace Linker.Engine.Model
{
    public class SourceFilter
    {
        private readonly string _strSearch;

        private readonly OnlineState? _onlineState;
        private readonly int _intRatingMin;
        private readonly int _intRatingMax;


        private readonly HashSet<Tag> _tagsInclude;
        private readonly HashSet<Tag> _tagsExclude;

        /// <summary>
        /// A null enumInclude or enumExclude makes the HashSet constructor throw
        /// ArgumentNullException.
        /// </summary>
        public SourceFilter( string strSearch, OnlineState? onlineState, int intRatingMin, int intRatingMax, IEnumerable<Tag> enumInclude, IEnumerable<Tag> enumExclude )
        {
            _strSearch = strSearch;
            _onlineState = onlineState;
            _intRatingMin = intRatingMin;
            _intRatingMax = intRatingMax;

            _tagsInclude = new HashSet<Tag>( enumInclude );
            _tagsExclude = new HashSet<Tag>( enumExclude );
        }


        public string Search
        { get { return _strSearch; } }

        public OnlineState? OnlineState
        { get { return _onlineState; } }

        public int RatingMin
        { get { return _intRatingMin; } }

        public int RatingMax
        { get { return _intRatingMax; } }



        /// <summary>
        /// The set itself is returned, so a caller that edits it changes what Equals and
        /// GetHashCode see.
        /// </summary>
        public HashSet<Tag> InlcudeTags
        { get { return _tagsInclude; } }


        public HashSet<Tag> ExcludeTags
        { get { return _tagsExclude; } }




        /// <summary>
        /// Joins the included tag names with ", " in set enumeration order; with no included tags
        /// the result is the empty string.
        /// </summary>
        public string DisplayName
        {
            get
            {
                StringBuilder sbDisplay = new StringBuilder();

                foreach ( Tag tag in _tagsInclude )
                {
                    if ( sbDisplay.Length > 0 )
                        sbDisplay.Append( ", " );

                    sbDisplay.Append( tag.Name );
                }

                return sbDisplay.ToString();
            }
        }


        #region equatable


        protected bool Equals( SourceFilter other )
        {
            // Order does not matter here: an include set {a, b} equals {b, a}.
            return _tagsInclude.SetEquals( other._tagsInclude );
        }


        public override bool Equals( object obj )
        {
            if ( ReferenceEquals( null, obj ) )
                return false;

            if ( ReferenceEquals( this, obj ) )
                return true;

            // The types must match exactly, so a subclass instance never equals a base
            // SourceFilter.
            if ( obj.GetType() != this.GetType() )
                return false;

            return Equals( (SourceFilter)obj );
        }


        public override int GetHashCode()
        {
            unchecked
            {
                // Order-independent sum of the element hashes, so two filters that are equal by
                // SetEquals get the same hash code and match as dictionary keys.
                int intHash = 0;
                if ( _tagsInclude != null )
                    foreach ( Tag tag in _tagsInclude )
                        intHash += _tagsInclude.Comparer.GetHashCode( tag );
                return intHash;
            }
        }


        #endregion
    }
}
