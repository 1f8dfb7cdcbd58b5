// Stand-in for Microsoft.Xna.Framework.Net.GameStartedEventArgs (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Raised by NetworkSession.Update when the host has started the game.
    /// </summary>
    public class GameStartedEventArgs : EventArgs
    {
    }
}
