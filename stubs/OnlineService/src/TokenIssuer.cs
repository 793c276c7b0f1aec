// Part of the stand-in for the online service (see Program.cs): identity tokens in the binary format that
// 009 decodes, signed with an RSA key made when the service starts.
using System;
using System.IO;
using System.Security.Cryptography;
using WelmeLio.Core.Identity.Client.Constant;
using WelmeLio.Core.Identity.Client.Extensions;
using WelmeLio.Core.Identity.Client.Interface;

namespace Linker.OnlineService
{
    /// <summary>
    /// Issues and checks identity tokens: claims, roles, time stamp, claim type, timeout and the
    /// signature over the first five, as 009's IdentityContext reads them.
    /// </summary>
    public class TokenIssuer
    {
        #region Fields

        private readonly string _strPrivateKey;
        private readonly string _strPublicKey;
        private readonly int _intTimeoutMinutes;

        #endregion

        #region Construction

        public TokenIssuer(int timeoutMinutes)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048))
            {
                _strPrivateKey = rsa.ToXMLString(true);
                _strPublicKey = rsa.ToXMLString(false);
            }

            _intTimeoutMinutes = timeoutMinutes;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A token for the account; the unsigned form is decoded once so that 009 signs exactly the
        /// bytes it verifies.
        /// </summary>
        public string Issue(UserAccount account)
        {
            DateTimeOffset dtStamp = DateTimeOffset.UtcNow;
            string strSignature = Write(account, dtStamp, string.Empty).DeTokenize().CreateSignature(_strPrivateKey);

            return Write(account, dtStamp, strSignature);
        }

        /// <summary>
        /// Returns null for a valid token, else the error code: IDENTITYINVALID for a token that
        /// does not decode or whose signature fails, IDENTITYEXPIRED once its timeout has passed.
        /// </summary>
        public string Check(string token, out IIdentityContext identity)
        {
            identity = null;

            try
            {
                IIdentityContext idc = token.DeTokenize();

                if (idc == null || idc.ValidateSignature(_strPublicKey) == IdentityVerificationStatus.Invalid)
                {
                    return "IDENTITYINVALID";
                }

                identity = idc;
            }
            catch (Exception ex) when (ex is FormatException || ex is EndOfStreamException || ex is CryptographicException)
            {
                return "IDENTITYINVALID";
            }

            return identity.ExpirationTime < DateTimeOffset.UtcNow ? "IDENTITYEXPIRED" : null;
        }

        private string Write(UserAccount account, DateTimeOffset stamp, string signature)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(2);
                    bw.Write(ContextClaimName.ClaimantId);
                    bw.Write(account.ID.ToString());
                    bw.Write(ContextClaimName.ClaimantCode);
                    bw.Write(account.Email);
                    bw.Write(0);
                    bw.Write(stamp.Ticks);
                    bw.Write((Int16)stamp.Offset.TotalHours);
                    bw.Write((Int16)ClaimType.User);
                    bw.Write(_intTimeoutMinutes);
                    bw.Write(signature);
                }

                return Convert.ToBase64String(ms.ToArray());
            }
        }

        #endregion
    }
}
