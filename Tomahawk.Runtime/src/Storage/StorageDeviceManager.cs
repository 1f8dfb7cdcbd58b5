using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Tomahawk.Runtime.Storage
{
    /// <summary>
    /// Game component that asks the player for a storage device. PromptForDevice opens the device
    /// selector on the next update; when it closes, DevicePromptClosed is raised, then
    /// DeviceSelected, or DeviceSelectorCanceled when no device was chosen. A canceled selection
    /// opens the selector again unless the handler answers None.
    /// </summary>
    public class StorageDeviceManager : GameComponent
    {
        #region Fields
        private bool showDeviceSelector = false;
        private StorageDevice device;
        #endregion

        #region Events
        public event EventHandler DeviceSelected;
        public event EventHandler<StorageDeviceEventArgs> DeviceSelectorCanceled;
        /// <summary>
        /// The device here is a folder on this machine, which cannot be unplugged, so this is not
        /// raised.
        /// </summary>
        public event EventHandler<StorageDeviceEventArgs> DeviceDisconnected;
        public event EventHandler<StorageDevicePromptEventArgs> DevicePromptClosed;
        #endregion

        #region Properties
        /// <summary>
        /// The selected device, or null while none is.
        /// </summary>
        public StorageDevice Device
        {
            get { return this.device; }
        }

        /// <summary>
        /// The player whose controller owns the selector.
        /// </summary>
        public PlayerIndex Player { get; set; }
        #endregion

        #region Constructors
        public StorageDeviceManager(Game game)
            : base(game)
        {
        }
        #endregion

        #region Methods
        public void PromptForDevice()
        {
            this.showDeviceSelector = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (this.showDeviceSelector && !Guide.IsVisible)
            {
                this.showDeviceSelector = false;
                Guide.BeginShowStorageDeviceSelector(this.Player, this.deviceSelectorClosed, null);
            }
            base.Update(gameTime);
        }

        private void deviceSelectorClosed(IAsyncResult result)
        {
            this.device = Guide.EndShowStorageDeviceSelector(result);

            if (this.DevicePromptClosed != null)
            {
                this.DevicePromptClosed(this, new StorageDevicePromptEventArgs());
            }

            if (this.device != null)
            {
                if (this.DeviceSelected != null)
                {
                    this.DeviceSelected(this, EventArgs.Empty);
                }
            }
            else
            {
                StorageDeviceEventArgs args = new StorageDeviceEventArgs();
                if (this.DeviceSelectorCanceled != null)
                {
                    this.DeviceSelectorCanceled(this, args);
                }
                this.showDeviceSelector = args.EventResponse != StorageDeviceSelectorEventResponse.None;
            }
        }
        #endregion
    }
}
