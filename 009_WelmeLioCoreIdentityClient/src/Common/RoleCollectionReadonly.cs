/*
 * Holds an unordered set of role codes and answers membership tests on it. It is built from a
 * sequence or from the binary layout that WriteBinary writes: an Int32 count followed by that many
 * strings. Membership uses the set's default string comparison, so role codes are case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Identity.Client.Interface;

namespace WelmeLio.Core.Identity.Client.Common
{
    public class RoleCollectionReadonly : IRoleCollectionReadonly
    {
        private readonly HashSet<String> _setRoles;

        #region Constructor(s)

        internal RoleCollectionReadonly(IEnumerable<String> setValues)
        {
            // Duplicate codes in the source collapse into one entry.
            _setRoles = new HashSet<string>(setValues);
        }

        internal RoleCollectionReadonly(BinaryReader binaryReader)
        {
            Int32 intCount = binaryReader.ReadInt32();

            _setRoles = new HashSet<string>();

            // A zero or negative count leaves the set empty; duplicate codes in the stream are
            // kept once.
            for (; intCount > 0; intCount--) _setRoles.Add(binaryReader.ReadString());
        }

        #endregion

        internal void WriteBinary(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(_setRoles.Count);

            // Codes are written in the set's enumeration order, so the written order need not
            // match the order they were read in.
            foreach (String strCode in _setRoles) binaryWriter.Write(strCode);
        }

        #region Properties

        public Int32 Count => 
            _setRoles.Count;

        #endregion

        #region IEnumerable<> Methods

        public IEnumerator<String> GetEnumerator() => 
            _setRoles.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => 
            _setRoles.GetEnumerator();

        #endregion

        #region Have Methods

        /// <summary>
        /// A null or whitespace code returns false without looking in the set.
        /// </summary>
        public bool Test(String roleCode) =>
            !String.IsNullOrWhiteSpace(roleCode) && _setRoles.Contains(roleCode);

        public bool TestAny(IEnumerable<string> enumRoles)
        {
            // Null returns false, and an empty sequence also returns false because no role
            // matches.
            if (enumRoles == null) return false;

            foreach (String strRoleName in enumRoles)
                if (_setRoles.Contains(strRoleName)) return true;

            return false;
        }

        public bool TestAll(IEnumerable<string> enumRoles)
        {
            // Null returns false, but an empty sequence returns true because no role is missing.
            if (enumRoles == null) return false;

            foreach (String strRoleName in enumRoles)
                if (!_setRoles.Contains(strRoleName)) return false;

            return true;
        }

        #endregion
    }
}
