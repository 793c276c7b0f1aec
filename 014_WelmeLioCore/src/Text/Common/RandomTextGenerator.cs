using System;
using System.Security.Cryptography;
using System.Text;

namespace WelmeLio.Core.Text.Common
{
    /// <summary>
    /// Makes random strings of letters and digits, and punctuation when asked, with a length
    /// between MinLength and MaxLength.
    /// </summary>
    public class RandomTextGenerator
    {
        private const string Letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private const string Punctuation = "!#$%&()+,-.;=@[]^_{}~";

        /// <summary>
        /// Shortest string made.
        /// </summary>
        public int MinLength { get; set; } = 8;

        /// <summary>
        /// Longest string made.
        /// </summary>
        public int MaxLength { get; set; } = 8;

        /// <summary>
        /// When true the strings may hold punctuation too.
        /// </summary>
        public bool IncludePunctuation { get; set; }

        /// <summary>
        /// A new random string.
        /// </summary>
        public string CreateString()
        {
            string strChars = IncludePunctuation ? Letters + Punctuation : Letters;
            int intMin = Math.Max(0, Math.Min(MinLength, MaxLength));
            int intMax = Math.Max(MinLength, MaxLength);
            int intLength = RandomNumberGenerator.GetInt32(intMin, intMax + 1);

            StringBuilder sb = new StringBuilder(intLength);
            for (int intIndex = 0; intIndex < intLength; intIndex++)
                sb.Append(strChars[RandomNumberGenerator.GetInt32(strChars.Length)]);
            return sb.ToString();
        }
    }
}
