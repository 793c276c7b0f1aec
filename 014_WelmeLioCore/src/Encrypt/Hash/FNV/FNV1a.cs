/*
 * Computes an FNV-1a hash through the HashAlgorithm pipeline. The constructor fixes the width and
 * resets the state, HashCore folds in each byte by XOR and then multiply, and HashFinal emits the
 * state as bytes. A single ulong field holds the state for both widths; in 32-bit mode only its
 * low half is ever used.
 */
using System;
using System.Security.Cryptography;

namespace WelmeLio.Core.Encrypt.Hash.FNV
{
    /// <summary>
    /// FNV-1a hash of 32 or 64 bits; the result is the hash value in little-endian byte order
    /// </summary>
    public class FNV1a : HashAlgorithm
    {
        #region Constants

        private const uint FNV32_OFFSET = 2166136261;
        private const uint FNV32_PRIME = 16777619;
        private const ulong FNV64_OFFSET = 14695981039346656037;
        private const ulong FNV64_PRIME = 1099511628211;

        #endregion

        #region Fields

        private readonly int _intBits;
        private ulong _ulngHash;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the hash for 32 or 64 bits
        /// </summary>
        public FNV1a(int intBits)
        {
            if (intBits != 32 && intBits != 64)
            {
                throw new ArgumentOutOfRangeException(nameof(intBits));
            }
            _intBits = intBits;
            // Tells the HashAlgorithm base the output size in bits.
            HashSizeValue = intBits;
            // Seeds the offset basis so the first HashCore starts from it.
            Initialize();
        }

        #endregion

        #region HashAlgorithm

        /// <summary>
        /// Resets to the offset basis
        /// </summary>
        public override void Initialize()
        {
            _ulngHash = (_intBits == 64) ? FNV64_OFFSET : FNV32_OFFSET;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
            {
                if (_intBits == 64)
                {
                    // The multiply wraps modulo 2^64.
                    _ulngHash = (_ulngHash ^ array[i]) * FNV64_PRIME;
                }
                else
                {
                    // The uint arithmetic wraps modulo 2^32, which keeps the upper half of the
                    // state zero.
                    _ulngHash = (uint)(((uint)_ulngHash ^ array[i]) * FNV32_PRIME);
                }
            }
        }

        protected override byte[] HashFinal()
        {
            // Emits 8 bytes for 64-bit mode or 4 bytes for 32-bit mode.
            return (_intBits == 64) ? BitConverter.GetBytes(_ulngHash) : BitConverter.GetBytes((uint)_ulngHash);
        }

        #endregion
    }
}
