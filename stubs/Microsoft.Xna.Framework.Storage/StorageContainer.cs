// Stand-in for Microsoft.Xna.Framework.Storage.StorageContainer (XNA 3.1 API), which MonoGame
// does not have. A container is a sub-folder of the storage device's folder; callers build file
// paths from its Path and open the files themselves.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// An open container on a storage device.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        #region Fields

        private readonly string path;

        #endregion

        #region Properties

        /// <summary>
        /// The folder of the container.
        /// </summary>
        public string Path
        {
            get { return this.path; }
        }

        #endregion

        #region Constructors

        internal StorageContainer(string path)
        {
            this.path = path;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Closes the container. A folder holds nothing open: the callers close their own files.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
