// Stand-in for Microsoft.Xna.Framework.Net.LocalNetworkGamer (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The gamer playing on this side of a session: it sends packets to other gamers and
    /// receives theirs, in the order they were sent.
    /// </summary>
    public class LocalNetworkGamer : NetworkGamer
    {
        #region Fields

        private readonly Queue<KeyValuePair<LocalNetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<LocalNetworkGamer, byte[]>>();
        private int packetsSent;
        private int packetsRead;

        #endregion

        #region Properties

        /// <summary>
        /// True while received packets wait to be read.
        /// </summary>
        public bool IsDataAvailable
        {
            get { return this.inbox.Count > 0; }
        }

        /// <summary>
        /// How many packets have been sent to this gamer.
        /// </summary>
        internal int PacketsSent
        {
            get { return this.packetsSent; }
        }

        /// <summary>
        /// How many packets this gamer has read.
        /// </summary>
        internal int PacketsRead
        {
            get { return this.packetsRead; }
        }

        #endregion

        #region Constructors

        internal LocalNetworkGamer(NetworkSession session, string gamertag)
            : base(session, null, gamertag)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sends the packet in the writer to a gamer of this session (the writer is emptied).
        /// Delivery is always reliable and in order, whatever the options.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            recipient.Owner.inbox.Enqueue(new KeyValuePair<LocalNetworkGamer, byte[]>(this, data.TakeData()));
            recipient.Owner.packetsSent++;
        }

        /// <summary>
        /// Reads the oldest received packet into the reader and tells who sent it. Returns the
        /// packet's length.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<LocalNetworkGamer, byte[]> packet = this.inbox.Dequeue();
            this.packetsRead++;
            data.Fill(packet.Value);
            sender = this.Session.FindGamer(packet.Key);
            return packet.Value.Length;
        }

        #endregion
    }
}
