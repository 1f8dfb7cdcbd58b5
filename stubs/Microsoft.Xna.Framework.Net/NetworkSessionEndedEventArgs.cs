// Stand-in for Microsoft.Xna.Framework.Net.NetworkSessionEndedEventArgs (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Raised by NetworkSession.Update when the session has ended for this gamer.
    /// </summary>
    public class NetworkSessionEndedEventArgs : EventArgs
    {
        #region Fields

        private readonly NetworkSessionEndReason endReason;

        #endregion

        #region Properties

        /// <summary>
        /// Why the session ended.
        /// </summary>
        public NetworkSessionEndReason EndReason
        {
            get { return this.endReason; }
        }

        #endregion

        #region Constructors

        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason)
        {
            this.endReason = endReason;
        }

        #endregion
    }
}
