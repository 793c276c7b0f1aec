using System;
using System.IO.Hashing;

namespace WelmeLio.Core.IO.SyncStore.Helper
{
    /// <summary>
    /// CRC-32 checksum of an entity's bytes; no bytes give 0, so an empty (deleted) entity
    /// checks as 0
    /// </summary>
    public class CheckSum
    {
        private readonly Crc32 _crcCalc = new Crc32();

        /// <summary>
        /// Start a new checksum
        /// </summary>
        public void Initialise()
        {
            _crcCalc.Reset();
        }

        /// <summary>
        /// Add bytes to the checksum
        /// </summary>
        public void ProcessBytes(byte[] buffer, int offset, int count)
        {
            _crcCalc.Append(new ReadOnlySpan<byte>(buffer, offset, count));
        }

        /// <summary>
        /// Checksum of the bytes added since Initialise
        /// </summary>
        public int Result
        {
            get { return unchecked((int)_crcCalc.GetCurrentHashAsUInt32()); }
        }
    }
}
