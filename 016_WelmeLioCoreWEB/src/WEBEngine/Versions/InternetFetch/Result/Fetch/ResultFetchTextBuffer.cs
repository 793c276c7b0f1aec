/*
 * Collects a response body as text. ReadBody decodes the bytes through BodyText, which tries the
 * response charset, then a byte order mark, then a meta charset, then UTF-8. It appends the string
 * to a builder that TextBuffer hands out as-is.
 */
using System.IO;
using System.Text;
using System.Threading;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    /// <summary>
    /// Keeps the body of a response as text, decoded with the response's charset
    /// </summary>
    public class ResultFetchTextBuffer : ResultFetch
    {
        #region Fields

        private StringBuilder _sbText = new StringBuilder();

        #endregion

        #region Constructors

        public ResultFetchTextBuffer(IResourceReader resourceReader)
            : base(resourceReader)
        {
        }

        #endregion

        #region Properties

        public StringBuilder TextBuffer
        {
            get { return _sbText; }
        }

        #endregion

        #region Methods

        internal override void ReadBody(Stream streamBody, string strCharset, CancellationToken token)
        {
            // This appends rather than replaces, so a second call would add to text already held;
            // the fetch manager makes one call per fetch.
            _sbText.Append(BodyText.Read(streamBody, strCharset));
        }

        public override void Dispose()
        {
            // An empty builder replaces the old one, so TextBuffer after Dispose gives empty text;
            // a reference taken earlier keeps the old text.
            _sbText = new StringBuilder();
            base.Dispose();
        }

        #endregion
    }
}
