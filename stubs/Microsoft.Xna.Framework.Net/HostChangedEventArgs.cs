// Stand-in for Microsoft.Xna.Framework.Net.HostChangedEventArgs (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The arguments of NetworkSession.HostChanged. Sessions here have no host migration (the
    /// session ends with its host), so the event is never raised.
    /// </summary>
    public class HostChangedEventArgs : EventArgs
    {
        #region Fields

        private readonly NetworkGamer newHost;

        #endregion

        #region Properties

        /// <summary>
        /// The gamer who became host.
        /// </summary>
        public NetworkGamer NewHost
        {
            get { return this.newHost; }
        }

        #endregion

        #region Constructors

        public HostChangedEventArgs(NetworkGamer newHost)
        {
            this.newHost = newHost;
        }

        #endregion
    }
}
