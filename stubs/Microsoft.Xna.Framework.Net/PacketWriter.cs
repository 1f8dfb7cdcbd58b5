// Stand-in for Microsoft.Xna.Framework.Net.PacketWriter (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Builds a packet in a byte buffer (the BinaryWriter methods, such as Write(bool) and
    /// Write(byte[])). Sending it takes the bytes and empties the writer for the next packet.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        #region Constructors

        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The bytes written so far; the writer is emptied.
        /// </summary>
        internal byte[] TakeData()
        {
            MemoryStream buffer = (MemoryStream)this.BaseStream;
            byte[] data = buffer.ToArray();
            buffer.SetLength(0);
            return data;
        }

        #endregion
    }
}
