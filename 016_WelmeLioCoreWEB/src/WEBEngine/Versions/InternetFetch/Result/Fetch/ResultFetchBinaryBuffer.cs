using System.IO;
using System.Threading;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    /// <summary>
    /// Keeps the body of a response in memory
    /// </summary>
    public class ResultFetchBinaryBuffer : ResultFetch
    {
        #region Fields

        private MemoryStream _msBuffer;

        #endregion

        #region Constructors

        public ResultFetchBinaryBuffer(IResourceReader resourceReader)
            : base(resourceReader)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Hands the buffer (read from its start) to the caller, who then owns it; null when
        /// nothing was read or the buffer was taken already
        /// </summary>
        protected MemoryStream DetatchBuffer()
        {
            MemoryStream msBuffer = _msBuffer;
            _msBuffer = null;
            if (msBuffer != null)
            {
                msBuffer.Position = 0;
            }
            return msBuffer;
        }

        /// <summary>
        /// A read-only stream over the body, from its start; empty when nothing was read
        /// </summary>
        public Stream OpenStream()
        {
            MemoryStream msBuffer = _msBuffer;
            return msBuffer == null ? new MemoryStream(new byte[0], false) : new MemoryStream(msBuffer.GetBuffer(), 0, (int)msBuffer.Length, false);
        }

        internal override void ReadBody(Stream streamBody, string strCharset, CancellationToken token)
        {
            MemoryStream msBuffer = new MemoryStream();
            streamBody.CopyTo(msBuffer);
            _msBuffer = msBuffer.Length > 0 ? msBuffer : null;
        }

        public override void Dispose()
        {
            _msBuffer?.Dispose();
            _msBuffer = null;
            base.Dispose();
        }

        #endregion
    }
}
