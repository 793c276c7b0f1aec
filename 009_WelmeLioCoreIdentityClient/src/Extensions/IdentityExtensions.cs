/*
 * Signs and verifies IdentityContext values and converts them to and from base64 tokens. Signing
 * and verification both serialize through WriteSignatureBinary, so the signed bytes exclude the
 * timeout and the stored signature. A token carries the full WriteBinary layout, signature
 * included. DeTokenize rebuilds a context that ValidateSignature can then check against a public
 * key.
 */
using System;
using System.IO;
using WelmeLio.Core.Identity.Client.Constant;
using WelmeLio.Core.Identity.Client.Helper;
using WelmeLio.Core.Identity.Client.Identity;
using WelmeLio.Core.Identity.Client.Interface;

namespace WelmeLio.Core.Identity.Client.Extensions
{
    public static class IdentityExtensions
    {
        public static String CreateSignature(this IIdentityContext identityContext, String privateKey)
        {
            // Only the concrete class has the internal writers, so any other implementation is
            // rejected with ArgumentException.
            IdentityContext idc = identityContext as IdentityContext;

            if (idc == null) throw new ArgumentException("identityContext needs to be a real IdentityContext.");

            Byte[] abSource;

            using (MemoryStream ms = new MemoryStream(128))
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    idc.WriteSignatureBinary(bw);

                    // ToArray copies exactly the bytes written, which is the input the signature
                    // is computed over.
                    abSource = ms.ToArray();
                }
            }

            return Encryption.CreateSignatureSHA256(privateKey, abSource);
        }

        public static IdentityVerificationStatus ValidateSignature(this IIdentityContext identityContext, String publicKey)
        {
            IdentityContext idc = identityContext as IdentityContext;

            if (idc == null) throw new ArgumentException("identityContext needs to be a real IdentityContext.");

            Byte[] abSource;

            using (MemoryStream ms = new MemoryStream(128))
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    idc.WriteSignatureBinary(bw);

                    abSource = ms.ToArray();
                }
            }

            // The signature is checked first, so a context that is both altered and past its
            // expiry reports Invalid rather than Expired.
            if (!Encryption.VerifySignatureSHA256(publicKey, idc.Signature, abSource)) return IdentityVerificationStatus.Invalid;

            // HasExpired is false for any non-guest identity, so such identities with a valid
            // signature always return Success.
            return !idc.HasExpired() ? IdentityVerificationStatus.Success : IdentityVerificationStatus.Expired;
        }

        public static String Tokenize(this IIdentityContext identityContext)
        {
            IdentityContext idc = identityContext as IdentityContext;

            if (idc == null)
                throw new ArgumentException("identityContext needs to be a real IdentityContext.");

            Byte[] abSource = null;
            Int32 intLength = 0;

            using (MemoryStream ms = new MemoryStream(128))
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    idc.WriteBinary(bw);

                    // GetBuffer returns the backing array, which can be longer than the data, so
                    // Position marks the end. For example, 90 bytes written into the 128-byte
                    // buffer encode only those 90.
                    abSource = ms.GetBuffer();
                    intLength = (Int32)ms.Position;
                }
            }

            return Convert.ToBase64String(abSource, 0, intLength);
        }

        public static IIdentityContext DeTokenize(this String strToken)
        {
            // Null or blank input returns null. Malformed base64 throws FormatException, and data
            // that ends too early makes the reader throw EndOfStreamException.
            if (String.IsNullOrWhiteSpace(strToken)) return null;

            IdentityContext idc;

            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(strToken)))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    idc = new IdentityContext(br);
                }
            }

            return idc;
        }
    }
}
