using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Scene;

namespace Tomahawk.Runtime.Rendering.Objects
{
    /// <summary>
    /// Something attached to a scene node. Entities are resources loaded through their pool, and
    /// the node renders one when it is also an IRenderable.
    /// </summary>
    public abstract class Entity : LoadableResource
    {
        /// <summary>
        /// The node this entity is attached to, or null.
        /// </summary>
        private SceneNode parentSceneNode;

        internal void setParentSceneNode(SceneNode node)
        {
            parentSceneNode = node;
        }
    }
}
