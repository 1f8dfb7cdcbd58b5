/*
 * Callback signatures for file transfer: choose among found network sessions, learn the other
 * party's name, answer a file request with an object, and signal completion.
 */
namespace Tomahawk.Runtime.Networking.FileTransfer
{
    public delegate void GameSelectionDelegate(Microsoft.Xna.Framework.Net.AvailableNetworkSessionCollection availableGames);
    public delegate void OtherPartyDelegate(string otherPartyName);
    public delegate object FileRequestDelegate(FileTransferService.FileDescriptor requestedFile);
    public delegate void FinishDelegate();
}
