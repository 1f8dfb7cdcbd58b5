using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Resources
{
    /// <summary>
    /// This type of resource is loaded by the resource manager as a native resource (XMAS or XNA)
    /// </summary>
    public interface ILoadableResource
    {
        /// <summary>
        /// Called by the resource manager; IsReady should turn true only after this completes.
        /// </summary>
        void LoadContents(GraphicsDevice myDevice, ContentManager myLoader);
        bool IsReady { get; }
        ResourceManager.ResourcePool ResourcePool { get; }
    }
}
