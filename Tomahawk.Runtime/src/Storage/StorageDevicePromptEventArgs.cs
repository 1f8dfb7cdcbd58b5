using System;

namespace Tomahawk.Runtime.Storage
{
    /// <summary>
    /// Event data sent when the storage device selector has closed.
    /// </summary>
    public class StorageDevicePromptEventArgs
        : EventArgs
    {
    }
}
