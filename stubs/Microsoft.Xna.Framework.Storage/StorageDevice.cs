// Stand-in for Microsoft.Xna.Framework.Storage.StorageDevice (XNA 3.1 API), which MonoGame does
// not have. The device is a real folder on this machine: the one named by the environment
// variable MELMEVAN_STORAGE, or else MelmeVan under the user's local application data. Each
// container opened on it is a sub-folder, created on open.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A storage device holding the game's containers.
    /// </summary>
    public class StorageDevice
    {
        #region Fields

        private readonly string rootPath;

        #endregion

        #region Constructors

        /// <summary>
        /// The device is handed out by Guide.EndShowStorageDeviceSelector.
        /// </summary>
        internal StorageDevice()
        {
            string configured = Environment.GetEnvironmentVariable("MELMEVAN_STORAGE");
            if (string.IsNullOrEmpty(configured))
            {
                configured = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelmeVan");
            }
            this.rootPath = configured;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the container with the given title name, creating its folder when it does not
        /// exist yet. Dispose the container when done.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string containerPath = Path.Combine(this.rootPath, titleName);
            Directory.CreateDirectory(containerPath);
            return new StorageContainer(containerPath);
        }

        #endregion
    }
}
