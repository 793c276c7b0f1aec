/*
 * Wraps a response body stream so the fetch manager can cap how much it takes in and give up on
 * cancellation. Each Read first checks the token, then reads from the inner stream, then adds the
 * count to a running total checked against the limit. The stream only reads forward: seeking,
 * writing and Length are not supported.
 */
using System;
using System.IO;
using System.Threading;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch
{
    /// <summary>
    /// Reads a body up to a size limit (past it InvalidDataException) and stops when the fetch is
    /// cancelled or times out
    /// </summary>
    internal class LimitedReadStream : Stream
    {
        private readonly Stream _streamInner;
        private readonly long _lngLimit;
        private readonly CancellationToken _token;
        private long _lngRead;

        internal LimitedReadStream(Stream streamInner, long lngLimit, CancellationToken token)
        {
            _streamInner = streamInner;
            _lngLimit = lngLimit;
            _token = token;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // The token is checked before each read, so a cancelled or timed-out fetch stops at
            // the next buffer; the fetch manager turns the OperationCanceledException into
            // Cancelled or TimedOut.
            _token.ThrowIfCancellationRequested();
            int iRead = _streamInner.Read(buffer, offset, count);
            _lngRead += iRead;
            // The check comes after the read, so the bytes that cross the limit are already in the
            // caller's buffer when this throws. With a limit of 100, reads of 60 and 60 make a
            // total of 120 and the second read throws; a total exactly equal to the limit passes.
            if (_lngRead > _lngLimit)
            {
                throw new InvalidDataException("The body is larger than " + _lngLimit + " bytes");
            }
            return iRead;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        /// <summary>
        /// Position reports the running count of bytes read, the same figure that is checked
        /// against the limit.
        /// </summary>
        public override long Position { get => _lngRead; set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
