using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using WelmeLio.Core.WEB.Common;

namespace WelmeLio.ApplicationCore.WPF.Windows
{
  /// <summary>
  /// Windows clipboard helpers: the HTML clipboard format (CF_HTML), a header of byte offsets in
  /// front of the UTF-8 markup.
  /// </summary>
  public static class Functions
  {
    #region Constants
    /// <summary>
    /// Key of the fragment in the bag ExtractHTMLExchangeHeaders returns.
    /// </summary>
    public const string CONTENT_KEY = "#Content#";

    private const string START_FRAGMENT = "<!--StartFragment-->";
    private const string END_FRAGMENT = "<!--EndFragment-->";
    private const string HEADER_FORMAT = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
    #endregion

    #region Public Functions
    /// <summary>
    /// Puts the markup on the data object in the HTML clipboard format; markup without fragment
    /// marks is wrapped as the fragment of a page.
    /// </summary>
    public static void CopyHtmlToDataObject(DataObject dataObject, string strHtml)
    {
      if (dataObject == null || strHtml == null)
        return;

      string strPage = strHtml.Contains(START_FRAGMENT) && strHtml.Contains(END_FRAGMENT)
        ? strHtml
        : "<html><body>\r\n" + START_FRAGMENT + strHtml + END_FRAGMENT + "\r\n</body></html>";

      // The header has a fixed length, so the offsets can be counted before it is written.
      int intHeader = Encoding.UTF8.GetByteCount(string.Format(CultureInfo.InvariantCulture, HEADER_FORMAT, 0, 0, 0, 0));
      int intStartFragment = intHeader + Encoding.UTF8.GetByteCount(strPage.Substring(0, strPage.IndexOf(START_FRAGMENT, StringComparison.Ordinal) + START_FRAGMENT.Length));
      int intEndFragment = intHeader + Encoding.UTF8.GetByteCount(strPage.Substring(0, strPage.IndexOf(END_FRAGMENT, StringComparison.Ordinal)));
      int intEndHtml = intHeader + Encoding.UTF8.GetByteCount(strPage);

      string strClip = string.Format(CultureInfo.InvariantCulture, HEADER_FORMAT, intHeader, intEndHtml, intStartFragment, intEndFragment) + strPage;
      dataObject.SetData(DataFormats.Html, strClip);
    }

    /// <summary>
    /// The header fields of text in the HTML clipboard format (Version, SourceURL, StartHTML ...)
    /// and, under "#Content#", the fragment; text with no header is all fragment.
    /// </summary>
    public static ParameterBag ExtractHTMLExchangeHeaders(string strClip)
    {
      ParameterBag bagHeaders = new ParameterBag();
      if (string.IsNullOrEmpty(strClip))
      {
        bagHeaders[CONTENT_KEY] = string.Empty;
        return bagHeaders;
      }

      // Header lines "Name:Value" run up to the first line of markup.
      int intBody = 0;
      using (StringReader reader = new StringReader(strClip))
      {
        string strLine;
        while ((strLine = reader.ReadLine()) != null)
        {
          int intColon = strLine.IndexOf(':');
          if (strLine.StartsWith("<", StringComparison.Ordinal) || intColon <= 0)
            break;

          bagHeaders[strLine.Substring(0, intColon).Trim()] = strLine.Substring(intColon + 1).Trim();
          intBody = strClip.IndexOf(strLine, intBody, StringComparison.Ordinal) + strLine.Length;
        }
      }

      int intStart = strClip.IndexOf(START_FRAGMENT, StringComparison.Ordinal);
      int intEnd = strClip.IndexOf(END_FRAGMENT, StringComparison.Ordinal);
      if (intStart >= 0 && intEnd > intStart)
      {
        intStart += START_FRAGMENT.Length;
        bagHeaders[CONTENT_KEY] = strClip.Substring(intStart, intEnd - intStart);
        return bagHeaders;
      }

      // No marks: the header's byte offsets (into the UTF-8 text) give the fragment.
      byte[] abClip = Encoding.UTF8.GetBytes(strClip);
      if (int.TryParse(bagHeaders["StartFragment"], NumberStyles.Integer, CultureInfo.InvariantCulture, out int intByteStart)
        && int.TryParse(bagHeaders["EndFragment"], NumberStyles.Integer, CultureInfo.InvariantCulture, out int intByteEnd)
        && intByteStart >= 0 && intByteEnd > intByteStart && intByteEnd <= abClip.Length)
      {
        bagHeaders[CONTENT_KEY] = Encoding.UTF8.GetString(abClip, intByteStart, intByteEnd - intByteStart);
        return bagHeaders;
      }

      bagHeaders[CONTENT_KEY] = strClip.Substring(intBody).TrimStart('\r', '\n');
      return bagHeaders;
    }
    #endregion
  }
}
