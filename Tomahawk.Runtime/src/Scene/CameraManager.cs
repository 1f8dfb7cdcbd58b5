using System.Collections.Generic;

namespace Tomahawk.Runtime.Scene
{
    /// <summary>
    /// Keeps the cameras by name; the active one is what the scene is rendered through.
    /// </summary>
    public class CameraManager
    {
        private Dictionary<string, Camera> cameras = new Dictionary<string, Camera>();
        private Camera activeCamera;

        /// <summary>
        /// Null until SetActiveCamera is called.
        /// </summary>
        public Camera ActiveCamera
        {
            get { return activeCamera; }
        }

        /// <summary>
        /// A name already in use throws ArgumentException.
        /// </summary>
        public void AddCamera(Camera camera, string name)
        {
            cameras.Add(name, camera);
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException.
        /// </summary>
        public void SetActiveCamera(string name)
        {
            activeCamera = cameras[name];
        }
    }
}
