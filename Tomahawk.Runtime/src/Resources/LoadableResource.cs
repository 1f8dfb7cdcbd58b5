using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Resources
{
    /// <summary>
    /// A resource that must be loaded manually
    /// </summary>
    public abstract class LoadableResource : ILoadableResource
    {
        protected ResourceManager.ResourcePool resourcePool;
        private bool isReady = false;

        /// <summary>
        /// Child Loading Method
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="contentManager"></param>
        /// <returns></returns>
        protected abstract bool OnLoad(GraphicsDevice graphics, ContentManager contentManager);

        /// <summary>
        /// The resource pool
        /// </summary>
        public ResourceManager.ResourcePool ResourcePool
        {
            get { return resourcePool; }
        }

        /// <summary>
        /// Construct
        /// </summary>
        public LoadableResource()
        {
            // Registration is skipped when no resource manager exists yet, so a resource built
            // before the manager must be loaded by hand through LoadContents.
            if (Engine.Instance.ResourceManager != null)
            {
                Engine.Instance.ResourceManager.registerResource(this);
            }
        }


        #region Implementation of ILoadableResource

        /// <summary>
        /// Load the contents
        /// </summary>
        public void LoadContents(GraphicsDevice graphics, ContentManager contentManager)
        {
            // IsReady reflects only the latest load; a failed reload sets it back to false.
            isReady = OnLoad(graphics, contentManager);
        }

        /// <summary>
        /// True if the resource is loaded
        /// </summary>
        public bool IsReady
        {
            get { return isReady; }
        }

        #endregion
    }
}
