// Stand-in for Microsoft.Xna.Framework.Net.AvailableNetworkSession (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A session found by NetworkSession.BeginFind, to be joined with BeginJoin.
    /// </summary>
    public class AvailableNetworkSession
    {
        #region Fields

        private readonly NetworkSession hostSession;
        private readonly string joinerGamertag;

        #endregion

        #region Properties

        /// <summary>
        /// The host's side of the session that was found.
        /// </summary>
        internal NetworkSession HostSession
        {
            get { return this.hostSession; }
        }

        /// <summary>
        /// The gamertag the searching gamer joins with.
        /// </summary>
        internal string JoinerGamertag
        {
            get { return this.joinerGamertag; }
        }

        #endregion

        #region Constructors

        internal AvailableNetworkSession(NetworkSession hostSession, string joinerGamertag)
        {
            this.hostSession = hostSession;
            this.joinerGamertag = joinerGamertag;
        }

        #endregion
    }
}
