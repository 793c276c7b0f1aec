namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    /// <summary>
    /// The application's map of file extensions to MIME types, handed to fetches and extractors;
    /// none of them looks an extension up, so it holds none
    /// </summary>
    public class MIMETypeFileMap
    {
    }
}
