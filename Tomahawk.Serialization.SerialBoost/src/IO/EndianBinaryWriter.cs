using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Tomahawk.Serialization.SerialBoost.IO
{
    /// <summary>
    /// Writes the values of the boost binary format to a stream in big-endian byte order
    /// (the order of the console the format was made for), whatever the machine's order.
    /// Strings are a big-endian Int32 byte count followed by their UTF-8 bytes.
    /// </summary>
    public class EndianBinaryWriter
    {
        private readonly Stream stream;
        private readonly byte[] buffer = new byte[4];

        /// <summary>
        /// Creates a writer on the given stream.
        /// </summary>
        public EndianBinaryWriter(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Writes a 4-byte float.
        /// </summary>
        public void Write(float value)
        {
            BinaryPrimitives.WriteSingleBigEndian(this.buffer, value);
            this.stream.Write(this.buffer, 0, 4);
        }

        /// <summary>
        /// Writes a 4-byte integer.
        /// </summary>
        public void Write(int value)
        {
            BinaryPrimitives.WriteInt32BigEndian(this.buffer, value);
            this.stream.Write(this.buffer, 0, 4);
        }

        /// <summary>
        /// Writes a boolean as one byte (1 or 0).
        /// </summary>
        public void Write(bool value)
        {
            this.stream.WriteByte(value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Writes the byte count and the UTF-8 bytes of a string.
        /// </summary>
        public void Write(String value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            this.Write(bytes.Length);
            this.stream.Write(bytes, 0, bytes.Length);
        }
    }
}
