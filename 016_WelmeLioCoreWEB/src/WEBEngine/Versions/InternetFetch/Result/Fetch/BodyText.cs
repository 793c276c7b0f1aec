using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    /// <summary>
    /// Decodes a response body to text: the charset of the response, else a byte order mark,
    /// else a charset declared in the first bytes of the page, else UTF-8
    /// </summary>
    internal static class BodyText
    {
        static BodyText()
        {
            // Legacy code pages (windows-1252, shift_jis ...) that many pages still declare
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        private static readonly Regex _regexMetaCharset = new Regex(@"<meta[^>]+charset\s*=\s*[""']?\s*([A-Za-z0-9_\-:.]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        internal static string Read(Stream streamBody, string strCharset)
        {
            byte[] abBody;
            using (MemoryStream msBody = new MemoryStream())
            {
                streamBody.CopyTo(msBody);
                abBody = msBody.ToArray();
            }
            Encoding encoding = FindEncoding(strCharset);
            if (encoding == null)
            {
                string strHead = Encoding.ASCII.GetString(abBody, 0, Math.Min(abBody.Length, 4096));
                Match match = _regexMetaCharset.Match(strHead);
                encoding = match.Success ? FindEncoding(match.Groups[1].Value) : null;
            }
            using (StreamReader reader = new StreamReader(new MemoryStream(abBody), encoding ?? Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }

        private static Encoding FindEncoding(string strCharset)
        {
            if (string.IsNullOrWhiteSpace(strCharset))
            {
                return null;
            }
            try
            {
                return Encoding.GetEncoding(strCharset.Trim().Trim('"', '\''));
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
