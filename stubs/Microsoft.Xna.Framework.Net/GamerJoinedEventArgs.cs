// Stand-in for Microsoft.Xna.Framework.Net.GamerJoinedEventArgs (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Raised by NetworkSession.Update when a gamer has joined the session.
    /// </summary>
    public class GamerJoinedEventArgs : EventArgs
    {
        #region Fields

        private readonly NetworkGamer gamer;

        #endregion

        #region Properties

        /// <summary>
        /// The gamer, as seen from the session raising the event.
        /// </summary>
        public NetworkGamer Gamer
        {
            get { return this.gamer; }
        }

        #endregion

        #region Constructors

        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            this.gamer = gamer;
        }

        #endregion
    }
}
