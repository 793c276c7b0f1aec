using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WelmeLio.Core.Encrypt
{
    /// <summary>
    /// Encrypts short secrets (such as a stored refresh token) for keeping in user settings: AES
    /// with a key derived from the user and machine names, so the text only decrypts for the same
    /// user on the same machine. The result is Base64 of the random IV followed by the cipher text
    /// </summary>
    public static class PasswordHelper
    {
        #region Constants

        private const int KEY_ITERATIONS = 10000;
        private static readonly byte[] s_abSalt = Encoding.UTF8.GetBytes("WelmeLio.Core.Encrypt.PasswordHelper");

        #endregion

        #region Methods

        /// <summary>
        /// The encrypted form of the text; empty for null or empty text
        /// </summary>
        public static string EncryptString(string strText)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return string.Empty;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = MakeKey();
                aes.GenerateIV();
                using (MemoryStream msOutput = new MemoryStream())
                {
                    msOutput.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cryptoStream = new CryptoStream(msOutput, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] abText = Encoding.UTF8.GetBytes(strText);
                        cryptoStream.Write(abText, 0, abText.Length);
                    }
                    return Convert.ToBase64String(msOutput.ToArray());
                }
            }
        }

        /// <summary>
        /// The text of an encrypted form; empty for null or empty input and for input that does not
        /// decrypt here (another user or machine, or damaged)
        /// </summary>
        public static string DecryptString(string strEncrypted)
        {
            if (string.IsNullOrEmpty(strEncrypted))
            {
                return string.Empty;
            }
            try
            {
                byte[] abData = Convert.FromBase64String(strEncrypted);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = MakeKey();
                    byte[] abIV = new byte[aes.BlockSize / 8];
                    Array.Copy(abData, abIV, abIV.Length);
                    aes.IV = abIV;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] abText = decryptor.TransformFinalBlock(abData, abIV.Length, abData.Length - abIV.Length);
                        return Encoding.UTF8.GetString(abText);
                    }
                }
            }
            catch (Exception exception) when (exception is FormatException || exception is CryptographicException || exception is ArgumentException)
            {
                return string.Empty;
            }
        }

        private static byte[] MakeKey()
        {
            byte[] abSecret = Encoding.UTF8.GetBytes(Environment.UserName + "@" + Environment.MachineName);
            return Rfc2898DeriveBytes.Pbkdf2(abSecret, s_abSalt, KEY_ITERATIONS, HashAlgorithmName.SHA256, 32);
        }

        #endregion
    }
}
