/*
 * An immutable identity built only from a binary stream, holding claims, roles, a timestamp, a
 * claim type, a timeout in minutes and a signature. Fields are read in that order, and WriteBinary
 * writes them in the same order. WriteSignatureBinary writes only the prefix up to the claim type,
 * which is the data that gets signed. Properties derive IDs and codes from named claims and the
 * expiry from the timestamp plus the timeout.
 */
using System;
using System.IO;
using WelmeLio.Core.Identity.Client.Common;
using WelmeLio.Core.Identity.Client.Constant;
using WelmeLio.Core.Identity.Client.Extensions;
using WelmeLio.Core.Identity.Client.Helper;
using WelmeLio.Core.Identity.Client.Interface;

namespace WelmeLio.Core.Identity.Client.Identity
{
    public class IdentityContext: 
        ILimitedLifeSpan,
        IIdentityContext
    {
        private readonly Int32 _intTimeoutPeriodMinutes;
        private readonly ClaimCollectionReadonly _claimCollection;
        private readonly RoleCollectionReadonly _rolesCollection;
        private readonly ClaimType _claimType;
        private readonly DateTimeOffset _dtTimeStamp;
        private readonly String _strSignature;
        

        #region Constructor(s)

        /// <summary>
        /// This read order must match WriteBinary exactly; changing either one changes the token
        /// format.
        /// </summary>
        internal IdentityContext(BinaryReader binaryReader)
        {
            _claimCollection = new ClaimCollectionReadonly(binaryReader);
            _rolesCollection = new RoleCollectionReadonly(binaryReader);

            // Arguments are evaluated left to right, so the ticks are read before the offset
            // hours. The ticks are the clock time at that offset.
            _dtTimeStamp = new DateTimeOffset(binaryReader.ReadInt64(), TimeSpan.FromHours(binaryReader.ReadInt16()));
            _claimType = (ClaimType)binaryReader.ReadInt16();

            _intTimeoutPeriodMinutes = binaryReader.ReadInt32();

            _strSignature = binaryReader.ReadString();
        }

        #endregion

        #region BinaryCoding

        internal void WriteBinary(BinaryWriter binaryWriter)
        {
            _claimCollection.WriteBinary(binaryWriter);
            _rolesCollection.WriteBinary(binaryWriter);

            binaryWriter.Write(_dtTimeStamp.Ticks);
            // The cast keeps only whole hours, so an offset of +05:30 is written as 5 and reads
            // back as +05:00.
            binaryWriter.Write((Int16)_dtTimeStamp.Offset.TotalHours);
            binaryWriter.Write((Int16)_claimType);

            binaryWriter.Write(_intTimeoutPeriodMinutes);
            binaryWriter.Write(_strSignature);
        }

        /// <summary>
        /// Leaves out the timeout and the signature; the signature cannot be part of the bytes it
        /// signs.
        /// </summary>
        internal void WriteSignatureBinary(BinaryWriter binaryWriter)
        {
            _claimCollection.WriteBinary(binaryWriter);
            _rolesCollection.WriteBinary(binaryWriter);

            binaryWriter.Write(_dtTimeStamp.Ticks);
            binaryWriter.Write((Int16)_dtTimeStamp.Offset.TotalHours);
            binaryWriter.Write((Int16)_claimType);
        }

        #endregion

        #region Properties

        public ClaimCollectionReadonly Claims =>
            _claimCollection;

        IClaimCollectionReaonly IIdentityContext.Claims =>
            _claimCollection;

        public RoleCollectionReadonly Roles => 
            _rolesCollection;

        IRoleCollectionReadonly IIdentityContext.Roles =>
            _rolesCollection;

        public ClaimType ClaimType => 
            _claimType;

        /// <summary>
        /// For example, a timestamp of 10:00 plus a 30-minute timeout gives 10:30 at the same
        /// offset.
        /// </summary>
        public DateTimeOffset ExpirationTime => 
            _dtTimeStamp + TimeSpan.FromMinutes(_intTimeoutPeriodMinutes);

        public String Signature =>
            _strSignature;

        /// <summary>
        /// A missing or malformed claim gives Guid.Empty.
        /// </summary>
        public Guid ResourceID => 
            _claimCollection[ContextClaimName.ResourceId].AsGuid();

        public String ResourceCode =>
            _claimCollection[ContextClaimName.ResourceCode];

        public Guid ClaimantID =>
            _claimCollection[ContextClaimName.ClaimantId].AsGuid();

        public String ClaimantCode =>
            _claimCollection[ContextClaimName.ClaimantCode];

        #endregion

        #region Methods

        public Boolean IsGuest() =>
            _rolesCollection.Test(SystemRoles.Guest);

        public Boolean HasExpired()
        {
            // Only Guest identities can expire; any other returns false whatever the time.
            if (!IsGuest()) return false;

            return ExpirationTime < DateTimeOffset.Now;
        }

        #endregion
    }
}
