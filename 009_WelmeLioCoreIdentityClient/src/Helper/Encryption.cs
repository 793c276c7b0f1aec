/*
 * Signs and verifies byte arrays with RSA over SHA-256, taking keys as RSAKeyValue XML and
 * carrying signatures as base64. Each call creates and disposes its own provider, so no key state
 * persists between calls.
 */
using System;
using System.Security.Cryptography;
using WelmeLio.Core.Identity.Client.Extensions;

namespace WelmeLio.Core.Identity.Client.Helper
{
    public class Encryption
    {
        #region Signature Management

        public static String CreateSignatureSHA256(String privateKeyText, Byte[] abSource)
        {
            String strReturn;

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXMLString(privateKeyText);

                // SignData hashes the bytes with SHA-256 and signs the hash with the imported
                // private key.
                strReturn = Convert.ToBase64String(rsa.SignData(abSource, new SHA256CryptoServiceProvider()));
            }

            return strReturn;
        }

        public static Boolean VerifySignatureSHA256(String publicKeyText, String strSignature, Byte[] abSource)
        {
            Boolean bReturn;

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXMLString(publicKeyText);

                // A malformed base64 signature throws FormatException rather than returning false.
                Byte[] abSignature = Convert.FromBase64String(strSignature);

                bReturn = rsa.VerifyData(abSource, new SHA256CryptoServiceProvider(), abSignature);
            }

            return bReturn;
        }

        #endregion
    }
}
