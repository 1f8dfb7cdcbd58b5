// Stand-in for Microsoft.Xna.Framework.Net.PacketReader (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Reads a received packet from a byte buffer (the BinaryReader methods, such as ReadBoolean
    /// and Read(byte[], int, int)). Each LocalNetworkGamer.ReceiveData refills it.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        #region Constructors

        public PacketReader()
            : base(new MemoryStream())
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the contents with a packet, read from its start.
        /// </summary>
        internal void Fill(byte[] packet)
        {
            MemoryStream buffer = (MemoryStream)this.BaseStream;
            buffer.SetLength(0);
            buffer.Write(packet, 0, packet.Length);
            buffer.Position = 0;
        }

        #endregion
    }
}
