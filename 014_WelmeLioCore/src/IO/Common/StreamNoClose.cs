using System.IO;

namespace WelmeLio.Core.IO.Common
{
    /// <summary>
    /// Passes every read, write and seek to an inner stream but leaves it open when closed or
    /// disposed, so a consumer that disposes what it is given does not close the owner's
    /// stream.
    /// </summary>
    public class StreamNoClose : Stream
    {
        private readonly Stream _streamInner;

        /// <summary>
        /// Wraps the inner stream.
        /// </summary>
        public StreamNoClose(Stream streamInner)
        {
            _streamInner = streamInner;
        }

        public override bool CanRead => _streamInner.CanRead;
        public override bool CanSeek => _streamInner.CanSeek;
        public override bool CanWrite => _streamInner.CanWrite;
        public override long Length => _streamInner.Length;

        public override long Position
        {
            get { return _streamInner.Position; }
            set { _streamInner.Position = value; }
        }

        public override void Flush()
        {
            _streamInner.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _streamInner.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _streamInner.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _streamInner.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _streamInner.Write(buffer, offset, count);
        }

        /// <summary>
        /// Flushes the inner stream and leaves it open.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _streamInner.CanWrite)
                _streamInner.Flush();
            base.Dispose(disposing);
        }
    }
}
