using System;

namespace Tomahawk.Runtime.Networking.FileTransfer
{
    /// <summary>
    /// Function delegate that gets called when a file is received via file transfer service
    /// </summary>
    /// <param name="file">The received file</param>
    public delegate void FileReceivedDelegate(Object file, string fileType);
}
