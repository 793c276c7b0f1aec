using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEBEngine.Interfaces
{
    /// <summary>
    /// An application service holding the map between file extensions and MIME types
    /// </summary>
    public interface IAppMIMEService
    {
        MIMETypeFileMap MimeTypes { get; }
    }
}
