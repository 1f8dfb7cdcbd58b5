using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Scene
{
    /// <summary>
    /// A light of the scene, found by SceneManager.GetClosestLight from its position.
    /// </summary>
    public class Light
    {
        private Vector3 eyePosition = Vector3.Zero;

        /// <summary>
        /// The light's position in world space.
        /// </summary>
        public Vector3 EyePosition
        {
            get { return eyePosition; }
        }
    }
}
