using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Tomahawk.Serialization.SerialBoost.IO
{
    /// <summary>
    /// Reads the values written by EndianBinaryWriter (big-endian byte order) from a stream.
    /// </summary>
    public class EndianBinaryReader
    {
        private readonly Stream stream;
        private readonly byte[] buffer = new byte[4];

        /// <summary>
        /// Creates a reader on the given stream.
        /// </summary>
        public EndianBinaryReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Reads a 4-byte float.
        /// </summary>
        public float ReadSingle()
        {
            return BinaryPrimitives.ReadSingleBigEndian(this.read(4));
        }

        /// <summary>
        /// Reads a 4-byte integer.
        /// </summary>
        public int ReadInt32()
        {
            return BinaryPrimitives.ReadInt32BigEndian(this.read(4));
        }

        /// <summary>
        /// Reads a one-byte boolean.
        /// </summary>
        public bool ReadBoolean()
        {
            return this.read(1)[0] != 0;
        }

        /// <summary>
        /// Reads a byte count and that many UTF-8 bytes.
        /// </summary>
        public String ReadString()
        {
            byte[] bytes = new byte[this.ReadInt32()];
            this.stream.ReadExactly(bytes);
            return Encoding.UTF8.GetString(bytes);
        }

        private byte[] read(int count)
        {
            // Throws EndOfStreamException when the stream ends first.
            this.stream.ReadExactly(this.buffer, 0, count);
            return this.buffer;
        }
    }
}
