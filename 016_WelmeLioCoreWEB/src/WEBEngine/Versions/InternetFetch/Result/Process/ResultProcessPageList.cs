using System.Collections.Generic;
using System.IO;
using System.Threading;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process
{
    /// <summary>
    /// Parses the body of a page once and hands it to the processors added in OnFetchInitialise,
    /// in the order added. A body that is not text reaches them as an empty page (OnBegin and
    /// OnEnd only).
    /// </summary>
    public class ResultProcessPageList : ResultFetch
    {
        #region Fields

        private readonly List<IHTMLProcessor> _lstProcessors = new List<IHTMLProcessor>();

        #endregion

        #region Constructors

        public ResultProcessPageList(IResourceReader resourceReader)
            : base(resourceReader)
        {
        }

        #endregion

        #region Methods

        protected void AddProcessor(IHTMLProcessor htmlProcessor)
        {
            _lstProcessors.Add(htmlProcessor);
        }

        internal override void ReadBody(Stream streamBody, string strCharset, CancellationToken token)
        {
            string strPage = string.Empty;
            if (ContentType.IsHTML() || ContentType.MainType == "text" || ContentType.MainType.Length == 0)
            {
                strPage = BodyText.Read(streamBody, strCharset);
            }
            using (StringReader reader = new StringReader(strPage))
            {
                new HTMLParser().ProcessSource(reader, _lstProcessors.ToArray(), () => !token.IsCancellationRequested);
            }
        }

        #endregion
    }
}
