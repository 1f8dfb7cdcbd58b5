using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Tomahawk.Runtime.Storage
{
    public enum StorageDeviceSelectorEventResponse
    {
        /// <summary>
        /// None never shows the device selector to the player.
        /// </summary>
        None,               /* do not prompt the player for a storage device, only select the first storage by default (if one is avaialble) or a storage device saved form a previous session, if any */
        Prompt,             /* ask for a storage device */
        Force,              /* must request a storage device, if none is availabe, force for one */
    }
}
