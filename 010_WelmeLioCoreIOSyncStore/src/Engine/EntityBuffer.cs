using System;
using System.IO;
using System.Text;
using WelmeLio.Core.IO.SyncStore.Helper;

namespace WelmeLio.Core.IO.SyncStore.Engine
{
    /// <summary>
    /// Maintains an entity buffer for upload from disk or upload at a later point.
    /// </summary>
    public class EntityBuffer
    {
        private MemoryStream _memoryStream;
		private int? _checkSum;

		private BinaryReader _readerEntity;
        private BinaryWriter _writerEntity;

        /// <summary>
        /// The calculator is reused for every checksum, so one buffer must not compute checksums
        /// from two threads at once.
        /// </summary>
        private CheckSum _checkSumCalc = new CheckSum();

        const int BLOCK_SIZE = 2048;

        /// <summary>
        /// Buffer used to help load the data off the file and distribute it back.
        /// </summary>
        public EntityBuffer()
        {
            this._memoryStream = new MemoryStream();
        }

        /// <summary>
        /// Number of bytes in current buffer.
        /// </summary>
        public int Size
        {
            // Length is the data held, not the capacity, which is rounded up to whole blocks.
            get { return (int)this._memoryStream.Length; }
        }

        /// <summary>
        /// Get a computed checksum from the data stored within the buffer.
        /// </summary>
        public int CheckSum
        {
            get
            {
                // The checksum is cached until the content changes through ReadChunk or
                // ResetEmpty; writing through Writer does not clear it.
                if (this._checkSum.HasValue == false)
                {
                    // GetBuffer can be longer than the data, so only the first Length bytes are
                    // summed.
                    byte[] buffer = this._memoryStream.GetBuffer();
                    this._checkSumCalc.Initialise();
                    this._checkSumCalc.ProcessBytes(buffer, 0, (int)this._memoryStream.Length);
                    this._checkSum = this._checkSumCalc.Result;
                }

                return this._checkSum.Value;
            }
        }

        /// <summary>
        /// A binary reader for data currently held within the buffer.
        /// </summary>
        public BinaryReader Reader
        {
            get
            {
                if (this._readerEntity == null)
                {
                    // The reader and writer share one stream and one position, so switching
                    // between them needs the position reset.
                    this._readerEntity = new BinaryReader(this._memoryStream);
                }

                return this._readerEntity;
            }
        }

        /// <summary>
        /// The writer that is used for loading.
        /// </summary>
        public BinaryWriter Writer
        {
            get
            {
                if (this._writerEntity == null)
                {
                    this._writerEntity = new BinaryWriter(this._memoryStream);
                }

                return this._writerEntity;
            }
        }

        /// <summary>
        /// Helper that will load a chunk of the stream down into the memory.
        /// </summary>
        public void ReadChunk(Stream streamSource, int requiredSize)
        {
            // Increase the size of the memory stream capacity
            if (this._memoryStream.Capacity < requiredSize)
            {
                // Capacity is rounded up to a multiple of 2048; for a required size of 5000 it
                // becomes 6144.
                int capacity = (requiredSize / BLOCK_SIZE) * BLOCK_SIZE;
                capacity = (capacity < requiredSize) ? capacity + BLOCK_SIZE : capacity;
                this._memoryStream.Capacity = capacity;
            }

            // Read the buffer into static array.
            this._memoryStream.Position = 0;
            // Setting the length before GetBuffer makes sure the array holds at least requiredSize
            // bytes to read into.
            this._memoryStream.SetLength(requiredSize);
            var buffer = this._memoryStream.GetBuffer();
            // Reads repeat until requiredSize bytes arrive; if the source ends early the length is
            // trimmed to the bytes actually read.
            int total = streamSource.ReadAtLeast(buffer.AsSpan(0, requiredSize), requiredSize, false);
            this._memoryStream.SetLength(total);

            // Invalidate the checksum.
            this._checkSum = null;
        }

        /// <summary>
        /// Helper that will move a chunk of data over to a stream.
        /// </summary>
        public void WriteChunk(Stream streamTarget)
        {
            // Copies from the start regardless of where the writer left the position, so the whole
            // buffer is sent.
            this._memoryStream.Position = 0;
            this._memoryStream.CopyTo(streamTarget);
        }

        /// <summary>
        /// Reset the stream as an empty data source.
        /// </summary>
        public void ResetEmpty()
        {
            this._memoryStream.Position = 0;
            // Capacity is kept, so the allocated array is reused by later chunks.
            this._memoryStream.SetLength(0);
            this._checkSum = null;
        }

        /// <summary>
        /// Return a string representation of the contents.
        /// </summary>
        public string GetBufferString()
        {
            StringBuilder sb = new StringBuilder();
            var buffer = this._memoryStream.GetBuffer();
            int length = (int)this._memoryStream.Length;
            for (int offset = 0; offset < length; offset++)
            {
                if (sb.Length > 0)
                {
                    sb.Append("|");
                }

                // Each byte is written as two hex digits with bars between, e.g. "0A|FF|10".
                sb.AppendFormat("{0:X2}", buffer[offset]);
            }

            return sb.ToString();
        }

		/// <summary>
		/// Close and release all resources.
		/// </summary>
		public void Close()
		{
			if (this._readerEntity != null)
			{
				// Disposing the reader or writer also disposes the shared memory stream, so the
				// buffer cannot be used after Close.
				this._readerEntity.Dispose();
				this._readerEntity = null;
			}

            if (this._writerEntity != null)
            {
                this._writerEntity.Dispose();
                this._writerEntity = null;
            }

            // Close may be called more than once; released members are set to null and skipped on
            // later calls.
            if (this._memoryStream != null)
			{
				this._memoryStream.Dispose();
				this._memoryStream = null;
			}
		}
	}
}
