using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Linker.Engine.Exchange.Model
{
    #region class LinkExLocations
    /// <summary>
    /// This holds a set of locations
    /// </summary>
    [Serializable]
    public class LinkExLocations: IEnumerable<string>
    {
        #region member(s)
        private List<string> _lstLocations;
        #endregion


        #region constructor(s)
        /// <summary>
        /// No copy
        /// </summary>
        internal LinkExLocations() 
        { 
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="linkCopy"></param>
        internal LinkExLocations(LinkExLocations linkCopy)
        {
            // An empty list is stored as null, so the copy needs no storage until something is
            // added.
            _lstLocations = (linkCopy._lstLocations == null) || (linkCopy._lstLocations.Count == 0) ? null : new List<string>(linkCopy._lstLocations);
        }

        /// <summary>
        /// Serialise constructor
        /// </summary>
        /// <param name="binaryReader"></param>
        public LinkExLocations(BinaryReader binaryReader)
        {
            // Count
            int iCount = binaryReader.ReadInt32();
            // A zero or negative count leaves the list null, matching what WriteBinary writes for
            // an empty set.
            if (iCount > 0)
            {
                _lstLocations = new List<string>(iCount);
                for (; iCount > 0; iCount--)
                {
                    _lstLocations.Add(binaryReader.ReadString());
                }
            }
        }
        #endregion

        #region public method WriteBinary
        /// <summary>
        /// This writes a binary file
        /// </summary>
        /// <param name="binaryWriter"></param>
        public void WriteBinary(BinaryWriter binaryWriter)
        {
            // Empty
            int iCount = Count;
            // The count is written first, then each string, the order the reading constructor
            // expects.
            binaryWriter.Write(iCount);
            if (iCount > 0)
            {
                foreach (string strLocation in _lstLocations)
                {
                    binaryWriter.Write(strLocation);
                }
            }
        }
        #endregion


        #region public property this
        /// <summary>
        /// This is the indexer of a location
        /// <param name="indIndex"></param>
        /// </summary>
        public string this[int indIndex]
        {
            get 
            {
                if (_lstLocations == null)
                {
                    // A set with no storage throws the same way as an index past the end.
                    throw new IndexOutOfRangeException();
                }
                return _lstLocations[indIndex];
            }
        }
        #endregion

        #region public property Count
        /// <summary>
        /// This holds the number of locations
        /// </summary>
        public int Count
        {
            get
            {
                if (_lstLocations == null)
                {
                    return 0;
                }
                return _lstLocations.Count;
            }
        }
        #endregion

        #region public method IEnumerable<>
        /// <summary>
        /// This enumerates the values
        /// </summary>
        /// <returns></returns>
        public IEnumerator<string> GetEnumerator()
        {
            // Ensure
            if (_lstLocations == null)
            {
                // An empty set enumerates nothing rather than failing on the null list.
                return Enumerable.Empty<string>().GetEnumerator();
            }

            // Return
            return _lstLocations.GetEnumerator();
        }

        /// <summary>
        /// This enumerates the values
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Ensure
            if (_lstLocations == null)
            {
                return Enumerable.Empty<string>().GetEnumerator();
            }

            // Return
            return _lstLocations.GetEnumerator();
        }
        #endregion

        #region public method Add
        /// <summary>
        /// This adds text items
        /// </summary>
        /// <param name="strItem"></param>
        public void Add(string strItem)
        {
            if (string.IsNullOrEmpty(strItem))
            {
                return;
            }
            CheckStorage();
            // The list is kept in ordinal ignore-case order, so BinarySearch works and entries
            // differing only in case count as one.
            int iIndex = _lstLocations.BinarySearch(strItem, StringComparer.OrdinalIgnoreCase);
            // If non-negative, already have
            if (iIndex < 0)
            {
                // The complement of a negative search result is the place that keeps the order,
                // e.g. -3 gives 2.
                iIndex = ~iIndex;
                _lstLocations.Insert(iIndex, strItem);
            }
        }
    
        /// <summary>
        /// This adds additional locations
        /// </summary>
        /// <param name="enumItems"></param>
        public void Add(IEnumerable<string> enumItems)
        {
            if (enumItems == null)
            {
                return;
            }
            foreach (string strLocation in enumItems)
            {
                // Null and empty entries are skipped by the single-item Add.
                Add(strLocation);
            }
        }
        #endregion

        #region public void Clear
        /// <summary>
        /// Forgets the values
        /// </summary>
        public void Clear()
        {
            if (_lstLocations == null)
            {
                return;
            }
            // The emptied list is kept rather than set to null.
            _lstLocations.Clear();
        }
        #endregion

        #region public method Compile
        /// <summary>
        /// This returns a string
        /// </summary>
        /// <param name="strSeperator"></param>
        /// <returns></returns>
        public string Compile(string strSeperator)
        {
            StringBuilder sbLocations = new StringBuilder();
            foreach (string strLocation in this)
            {
                if(sbLocations.Length > 0)
                {
                    // The separator goes only between entries; an empty set gives an empty string.
                    sbLocations.Append(strSeperator);
                }
                sbLocations.Append(strLocation);
            }
            return sbLocations.ToString();
        }
        #endregion


        #region private method CheckStorage
        /// <summary>
        /// This ensures storage area is ready
        /// </summary>
        private void CheckStorage()
        {
            // Exists
            if (_lstLocations != null)
                return;

            // Create new
            _lstLocations = new List<string>();
        }
        #endregion
    }
    #endregion
}
