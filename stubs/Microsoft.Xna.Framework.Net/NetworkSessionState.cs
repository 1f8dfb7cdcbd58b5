// Stand-in for Microsoft.Xna.Framework.Net.NetworkSessionState (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Whether a session is waiting in its lobby or playing.
    /// </summary>
    public enum NetworkSessionState
    {
        /// <summary>
        /// Gamers may join; the host starts the game from here.
        /// </summary>
        Lobby = 0,

        /// <summary>
        /// The game is running.
        /// </summary>
        Playing = 1,
    }
}
