/*
 * Manages one StorageDeviceManager game component that picks a storage device, and reads and
 * writes save files in containers on that device. Initialize creates the device manager, adds it
 * to the game's components and subscribes to its events, which keep GameDeviceSelected current;
 * Reset undoes this. PromptForDevice only sets flags. Update, called each frame, then asks the
 * device manager once to prompt on the default player's controller, and stops once a device is
 * selected. Every save, load and delete runs only when a device is present and SaveDisabled has
 * been set to false. It opens the named container, works on the file path inside it and then
 * disposes the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Storage
{
	public class StorageManager
	{
        /// <summary>
        /// Storage Device containing data specific to the game.
        /// </summary>
        private StorageDeviceManager gameStorageDeviceManager;

        /// <summary>
        /// The game that initialized this storage manager.
        /// </summary>
        private Game game;

        /// <summary>
        /// True if this storage manager has been initialized.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// True if the storage manager is currently prompting for devices.
        /// </summary>
        private bool promptingForDevices;

        /// <summary>
        /// True if we are prompting for the game device.
        /// </summary>
        private bool gameDevicePrompted;

        /// <summary>
        /// Null means not yet decided: all five file methods do nothing unless it is exactly false,
        /// and Reset sets it back to null.
        /// </summary>
        public bool? SaveDisabled { get; set; }

        /// <summary>
        /// Indicates whether the game device is currently selected for storage.
        /// </summary>
        private bool GameDeviceSelected { get; set; }

        /// <summary>
        /// Indicates whether all devices are currently selected for storage.
        /// </summary>
        public bool AllDevicesSelected
        {
            get { return this.GameDeviceSelected; }
        }

        /// <summary>
        /// With a device selected this is true; otherwise it returns SaveDisabled itself, so a
        /// value of true lets callers go on without a device, while null or false gives false.
        /// </summary>
        public bool ReadyToOperate
        {
            get
            {
                if (!this.AllDevicesSelected)
                {
                    if (this.SaveDisabled != null)
                    {
                        return (bool)SaveDisabled;
                    }
                    return false;
                }
                return true;
            }
        }

        public StorageManager(Game game)
        {
            this.game = game;
            this.initialized = false;
            this.GameDeviceSelected = false;
        }

        /// <summary>
        /// Only acts after Initialize. It removes and disposes the device manager and clears
        /// SaveDisabled and the selection, so that Initialize can set everything up again.
        /// </summary>
        public void Reset()
        {
            if (this.initialized)
            {
                this.initialized = false;
                this.game.Components.Remove(gameStorageDeviceManager);
                this.gameStorageDeviceManager.Dispose();
                this.gameStorageDeviceManager = null;
                this.SaveDisabled = null;
                this.GameDeviceSelected = false;
            }
        }

        public void Initialize()
        {
            if (!this.initialized)
            {
                this.gameStorageDeviceManager = new StorageDeviceManager(this.game);
                this.game.Components.Add(this.gameStorageDeviceManager);
                this.gameStorageDeviceManager.DeviceDisconnected += gameStorageDeviceManager_DeviceDisconnected;
                this.gameStorageDeviceManager.DevicePromptClosed += gameStorageDeviceManager_DevicePromptClosed;
                this.gameStorageDeviceManager.DeviceSelected += gameStorageDeviceManager_DeviceSelected;
                this.gameStorageDeviceManager.DeviceSelectorCanceled += gameStorageDeviceManager_DeviceSelectorCanceled;
                this.initialized = true;
            }
        }

        /// <summary>
        /// Clears the selection, but gameDevicePrompted stays set, so Update won't prompt again
        /// until PromptForDevice is called.
        /// </summary>
        private void gameStorageDeviceManager_DeviceSelectorCanceled(object sender, StorageDeviceEventArgs e)
        {
            this.GameDeviceSelected = false;
            e.EventResponse = StorageDeviceSelectorEventResponse.Force;
        }

        private void gameStorageDeviceManager_DeviceDisconnected(object sender, StorageDeviceEventArgs e)
        {
            this.GameDeviceSelected = false;
            e.EventResponse = StorageDeviceSelectorEventResponse.Force;
        }

        private void gameStorageDeviceManager_DeviceSelected(object sender, EventArgs e)
        {
            this.GameDeviceSelected = true;
        }

        private void gameStorageDeviceManager_DevicePromptClosed(object sender, StorageDevicePromptEventArgs e)
        {
        }

        /// <summary>
        /// Nothing is shown here; the prompt starts on the next Update. By then Initialize must
        /// have run and a default player must be signed in, because Update uses both.
        /// </summary>
        public void PromptForDevice()
        {
            this.promptingForDevices = true;
            this.gameDevicePrompted = false;
        }

        /// <summary>
        /// Returns nothing, and any exception inside the try is caught, so the caller cannot tell
        /// whether the file was written.
        /// </summary>
        public void Save<T>(T saveObject, string folderName, string destinationFileName) where T : ISerializable
        {
            try
            {
                StorageDeviceManager saveDevice = gameStorageDeviceManager;
                if (saveDevice != null && saveDevice.Device != null)
                {
                    if (this.SaveDisabled != null && !(bool)SaveDisabled)
                    {
                        StorageContainer deviceContainer = saveDevice.Device.OpenContainer(folderName);
                        string filePath = Path.Combine(deviceContainer.Path, destinationFileName);
                        // The object is written to a file beside the earlier one, which it replaces
                        // only once the whole object is written, so a failed write leaves the earlier
                        // file as it was.
                        using (FileStream outputStream = File.Open(filePath + ".tmp", FileMode.Create, FileAccess.Write))
                        {
                            saveObject.WriteToFile(outputStream);
                        }
                        // The overwrite flag lets the move replace an existing save of the same
                        // name.
                        File.Move(filePath + ".tmp", filePath, true);
                        Engine.Instance.DebugConsole.Warn("Object succesfully save to file: " + filePath);
                        deviceContainer.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void SaveObject(object saveObject, string folderName, string destinationFileName)
        {
            try
            {
                StorageDeviceManager saveDevice = gameStorageDeviceManager;
                if (saveDevice != null && saveDevice.Device != null)
                {
                    if (this.SaveDisabled != null && !(bool)SaveDisabled)
                    {
                        StorageContainer deviceContainer = saveDevice.Device.OpenContainer(folderName);
                        string filePath = Path.Combine(deviceContainer.Path, destinationFileName);
                        // Serialized before the file is opened, because FileMode.Create empties an
                        // earlier file of the same name.
                        MemoryStream saveData = SerialBoost.Instance.Serialize(saveObject);
                        using (FileStream outputStream = File.Open(filePath, FileMode.Create, FileAccess.Write))
                        {
                            // GetBuffer can be longer than the written data, so the count is taken
                            // from Length.
                            outputStream.Write(saveData.GetBuffer(), 0, (int)saveData.Length);
                        }
                        Engine.Instance.DebugConsole.Warn("Object succesfully save to file: " + filePath);
                        saveData.Close();
                        deviceContainer.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The object is filled in place through ReadFromFile; if the file is missing, it is left
        /// unchanged. The ref lets changes to a struct T reach the caller.
        /// </summary>
        public void Load<T>(ref T loadObject, string folderName, string sourceFileName) where T : ISerializable
        {
            try
            {
                StorageDeviceManager loadDevice = gameStorageDeviceManager;
                if (loadDevice != null && loadDevice.Device != null)
                {
                    if (this.SaveDisabled != null && !(bool)SaveDisabled)
                    {
                        StorageContainer deviceContainer = loadDevice.Device.OpenContainer(folderName);
                        string filePath = Path.Combine(deviceContainer.Path, sourceFileName);
                        if (File.Exists(filePath))
                        {
                            using (FileStream inputStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                            {
                                loadObject.ReadFromFile(inputStream);
                            }
                            Engine.Instance.DebugConsole.Warn("Object succesfully loaded from file: " + filePath);
                        }
                        deviceContainer.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns null when there is no device, SaveDisabled isn't false, the file is missing, or
        /// any exception is thrown.
        /// </summary>
        public object LoadObject(Type objectType, string folderName, string sourceFileName)
        {
            object retValue = null;
            try
            {
                StorageDeviceManager loadDevice = gameStorageDeviceManager;
                if (loadDevice != null && loadDevice.Device != null)
                {
                    if (this.SaveDisabled != null && !(bool)SaveDisabled)
                    {
                        StorageContainer deviceContainer = loadDevice.Device.OpenContainer(folderName);
                        string filePath = Path.Combine(deviceContainer.Path, sourceFileName);
                        if (File.Exists(filePath))
                        {
                            retValue = SerialBoost.Instance.Deserialize(objectType, filePath);
                            Engine.Instance.DebugConsole.Warn("Object succesfully loaded from file: " + filePath);
                        }
                        deviceContainer.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return retValue;
        }

        /// <summary>
        /// Unlike the other file methods this has no try/catch, so exceptions from the container or
        /// the delete reach the caller.
        /// </summary>
        public void DeleteFile(string folderName, string sourceFileName)
        {
            StorageDeviceManager loadDevice = gameStorageDeviceManager;
            if (loadDevice != null && loadDevice.Device != null)
            {
                if (this.SaveDisabled != null && !(bool)SaveDisabled)
                {
                    StorageContainer deviceContainer = loadDevice.Device.OpenContainer(folderName);
                    string filePath = Path.Combine(deviceContainer.Path, sourceFileName);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    Engine.Instance.DebugConsole.Warn("File succesfully deleted: " + filePath);
                    deviceContainer.Dispose();
                }
            }
        }

        /// <summary>
        /// Prompts at most once per PromptForDevice call, and clears promptingForDevices once a
        /// device is selected.
        /// </summary>
        public void Update()
        {
            if (this.promptingForDevices)
            {
                if (!this.GameDeviceSelected)
                {
                    if (!this.gameDevicePrompted)
                    {
                        this.gameDevicePrompted = true;
                        // The device prompt is tied to the default player's controller, so a
                        // player must have been logged in through PlayerManager first.
                        this.gameStorageDeviceManager.Player = Engine.Instance.PlayerManager.DefaultPlayer.GamepadIndex;
                        this.gameStorageDeviceManager.PromptForDevice();
                    }
                }
                else
                {
                    this.promptingForDevices = false;
                }
            }
        }
	}
}
