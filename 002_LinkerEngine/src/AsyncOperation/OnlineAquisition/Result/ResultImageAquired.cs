/*
 * Fetches an image into a binary buffer. On completion it converts the bytes with
 * AsyncExchangeRead.ProcessIcon, using the response content type, and exposes the result as Image.
 */
using System.IO;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.AsyncOperation.OnlineAquisition.Extras;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace Linker.Engine.AsyncOperation.OnlineAquisition.Result
{
    public class ResultImageAquired : ResultFetchBinaryBuffer
    {
        private readonly AquisitionParams _aquisitionParams;
        private byte[] _abImage;
        public ResultImageAquired(IResourceReader resourceReader, AquisitionParams aquisitionParams)
            : base(resourceReader)
        {
            _aquisitionParams = aquisitionParams;
        }

        public byte[] Image
        {
            get { return _abImage; }
        }

        protected override void OnFetchInitialise()
        {
            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            // DetatchBuffer takes the buffered stream out of the base result, and the using block
            // disposes it after conversion. If no buffer comes back, Image stays null.
            using (MemoryStream msBuffer = DetatchBuffer())
            {
                if (msBuffer != null)
                {
                    _abImage = AsyncExchangeRead.ProcessIcon(msBuffer, ContentType);
                }
            }
            base.OnFetchComplete();
        }
    }
}
