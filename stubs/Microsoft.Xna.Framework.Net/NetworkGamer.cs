// Stand-in for Microsoft.Xna.Framework.Net.NetworkGamer (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A gamer in a session, as seen from one member's side of it. Each member sees every gamer
    /// through its own object; those objects share the state of the gamer's own local object.
    /// </summary>
    public class NetworkGamer : Gamer
    {
        #region Fields

        private readonly NetworkSession session;
        private readonly LocalNetworkGamer owner;
        private bool isReady;

        #endregion

        #region Properties

        /// <summary>
        /// The member's side of the session this object belongs to.
        /// </summary>
        internal NetworkSession Session
        {
            get { return this.session; }
        }

        /// <summary>
        /// The gamer's own object, on the side of the session where the gamer plays.
        /// </summary>
        internal LocalNetworkGamer Owner
        {
            get { return this.owner; }
        }

        /// <summary>
        /// True for the gamer who created the session.
        /// </summary>
        public bool IsHost
        {
            get { return this.owner.Session.IsHost; }
        }

        /// <summary>
        /// True when the gamer plays on this side of the session.
        /// </summary>
        public bool IsLocal
        {
            get { return this.owner == this; }
        }

        /// <summary>
        /// Whether the gamer is ready to start the game. Only a local gamer can change it; it
        /// turns false again when a game ends.
        /// </summary>
        public bool IsReady
        {
            get { return this.owner.isReady; }
            set
            {
                if (!this.IsLocal)
                {
                    throw new InvalidOperationException("Only a local gamer can change IsReady.");
                }
                this.isReady = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A null owner makes this the gamer's own (local) object.
        /// </summary>
        internal NetworkGamer(NetworkSession session, LocalNetworkGamer owner, string gamertag)
            : base(gamertag)
        {
            this.session = session;
            this.owner = owner ?? (LocalNetworkGamer)this;
        }

        #endregion
    }
}
