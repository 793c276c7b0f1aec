namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    /// <summary>
    /// MIME types read from file contents
    /// </summary>
    public static class MIMETypeHelper
    {
        #region Methods

        /// <summary>
        /// The type of a compressed archive from the first bytes of a file (zip, gzip, 7z, rar), or
        /// null when the bytes are no such signature
        /// </summary>
        public static MIMEType FromFileHeaderCompressedOnly(byte[] abSignature)
        {
            if (StartsWith(abSignature, 0x50, 0x4B, 0x03, 0x04) || StartsWith(abSignature, 0x50, 0x4B, 0x05, 0x06))
            {
                return new MIMEType("application/zip");
            }
            if (StartsWith(abSignature, 0x1F, 0x8B))
            {
                return new MIMEType("application/gzip");
            }
            if (StartsWith(abSignature, 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C))
            {
                return new MIMEType("application/x-7z-compressed");
            }
            if (StartsWith(abSignature, 0x52, 0x61, 0x72, 0x21, 0x1A, 0x07))
            {
                return new MIMEType("application/vnd.rar");
            }
            return null;
        }

        private static bool StartsWith(byte[] abData, params byte[] abPrefix)
        {
            if (abData == null || abData.Length < abPrefix.Length)
            {
                return false;
            }
            for (int i = 0; i < abPrefix.Length; i++)
            {
                if (abData[i] != abPrefix[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
