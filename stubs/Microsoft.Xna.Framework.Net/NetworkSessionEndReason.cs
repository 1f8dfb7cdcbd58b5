// Stand-in for Microsoft.Xna.Framework.Net.NetworkSessionEndReason (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Why a session ended for the gamers still in it.
    /// </summary>
    public enum NetworkSessionEndReason
    {
        /// <summary>
        /// The host left, which ends the session (there is no host migration).
        /// </summary>
        HostEndedSession = 1,
    }
}
