// Stand-in for Microsoft.Xna.Framework.Net.NetworkSessionType (XNA 3.1), which MonoGame does not have: part of
// the in-process session service that the engine's NetworkService and FileTransferService use.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The kind of network session; a search finds only sessions of the kind it asks for.
    /// </summary>
    public enum NetworkSessionType
    {
        /// <summary>
        /// A session between players on different machines (here: services in one process).
        /// </summary>
        PlayerMatch = 2,
    }
}
