/*
 * Event arguments whose single settable property carries a StorageDeviceSelectorEventResponse.
 */
using System;

namespace Tomahawk.Runtime.Storage
{
    public class StorageDeviceEventArgs
        : EventArgs
    {
        public StorageDeviceSelectorEventResponse EventResponse
        {
            get;
            set;
        }
    }
}
