// Small replacement for Ionic.Zlib.ZlibStream (DotNetZip). Only the enums in Constants.cs came
// with the code, and DotNetZip's own package would clash with them, so this hands the work on to
// .NET's System.IO.Compression.ZLibStream, which reads and writes the same RFC 1950 format.
// Like Ionic's, the stream is written to in both modes: Compress writes the compressed data to
// the wrapped stream, Decompress writes the inflated data to it (at each Flush and at Close).
using System;
using System.IO;
using System.IO.Compression;

namespace Ionic.Zlib
{
    /// <summary>
    /// Compresses or decompresses the data written to it into the wrapped stream, which it closes
    /// when closed.
    /// </summary>
    public class ZlibStream : Stream
    {
        #region Fields

        private readonly Stream baseStream;

        /// <summary>
        /// The compressor in Compress mode; null in Decompress mode.
        /// </summary>
        private readonly System.IO.Compression.ZLibStream compressor;

        /// <summary>
        /// The compressed data written so far in Decompress mode.
        /// </summary>
        private readonly MemoryStream compressed;

        /// <summary>
        /// How many inflated bytes have already gone to the wrapped stream.
        /// </summary>
        private long inflatedLength;

        #endregion

        #region Properties

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region Constructors

        public ZlibStream(Stream stream, CompressionMode mode)
            : this(stream, mode, CompressionLevel.DEFAULT)
        {
        }

        public ZlibStream(Stream stream, CompressionMode mode, CompressionLevel level)
        {
            this.baseStream = stream;
            if (mode == CompressionMode.Compress)
            {
                ZLibCompressionOptions options = new ZLibCompressionOptions();
                options.CompressionLevel = (int)level;
                this.compressor = new System.IO.Compression.ZLibStream(stream, options, false);
            }
            else
            {
                this.compressed = new MemoryStream();
            }
        }

        #endregion

        #region Methods

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (this.compressor != null)
            {
                this.compressor.Write(buffer, offset, count);
            }
            else
            {
                this.compressed.Write(buffer, offset, count);
            }
        }

        /// <summary>
        /// Compress: pushes out what the compressor holds. Decompress: inflates the data written
        /// so far and writes the part not written yet to the wrapped stream.
        /// </summary>
        public override void Flush()
        {
            if (this.compressor != null)
            {
                this.compressor.Flush();
                return;
            }

            MemoryStream inflated = new MemoryStream();
            using (System.IO.Compression.ZLibStream inflater = new System.IO.Compression.ZLibStream(new MemoryStream(this.compressed.GetBuffer(), 0, (int)this.compressed.Length), System.IO.Compression.CompressionMode.Decompress))
            {
                inflater.CopyTo(inflated);
            }
            if (inflated.Length > this.inflatedLength)
            {
                this.baseStream.Write(inflated.GetBuffer(), (int)this.inflatedLength, (int)(inflated.Length - this.inflatedLength));
                this.inflatedLength = inflated.Length;
            }
            this.baseStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Finishes the compressed or inflated data and closes the wrapped stream.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.compressor != null)
                {
                    this.compressor.Dispose();
                }
                else
                {
                    this.Flush();
                    this.baseStream.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
