/*
 * Converts between bytes, or UTF-8 text, and uppercase hexadecimal strings with two digits per
 * byte.
 */
using System;
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Identity.Client.Common
{
    public static class CodingFunctions
    {
        #region Conversion functions

        public static String HexEncodeString(String strSource) =>
            HexEncode(Encoding.UTF8.GetBytes(strSource));

        public static String HexEncode(Byte[] abSource) =>
            HexEncode(abSource, abSource.Length);

        public static String HexEncode(Byte[] abSource, Int32 intLength)
        {
            StringBuilder sbReturn = new StringBuilder();

            // Stops at the shorter of intLength and the array, so a length of 10 on a 4-byte array
            // yields 8 characters.
            for (Int32 i = 0; i < Math.Min(intLength, abSource.Length); i++)
                sbReturn.AppendFormat("{0:X2}", abSource[i]);

            return sbReturn.ToString();
        }

        public static String HexDecodeString(String strHex) =>
            Encoding.UTF8.GetString(HexDecode(strHex));

        public static Byte[] HexDecode(String strHex)
        {
            // Odd-length input returns null instead of throwing.
            if (strHex.Length % 2 != 0) return null;

            Byte[] abReturn = new Byte[strHex.Length / 2];

            // Each character pair is parsed in base 16; a non-hex character makes Convert.ToByte
            // throw FormatException.
            for (Int32 i = 0; i < strHex.Length; i += 2) abReturn[i / 2] = Convert.ToByte(strHex.Substring(i, 2), 16);

            return abReturn;
        }

        #endregion
    }
}
