namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    /// Format of a mail body; the values are Outlook's own.
    /// </summary>
    public enum OlBodyFormat
    {
        olFormatUnspecified = 0,
        olFormatPlain = 1,
        olFormatHTML = 2,
        olFormatRichText = 3
    }
}
