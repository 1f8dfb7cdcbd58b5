// Stand-in for Microsoft.Xna.Framework.Net.SendDataOptions (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// How a packet is delivered. Packets between services in one process always arrive, in the
    /// order they were sent, so both options hold whichever is asked for.
    /// </summary>
    [Flags]
    public enum SendDataOptions
    {
        /// <summary>
        /// The packet is sure to arrive.
        /// </summary>
        Reliable = 1,

        /// <summary>
        /// Packets arrive in the order they were sent.
        /// </summary>
        InOrder = 2,
    }
}
