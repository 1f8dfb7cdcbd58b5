/*
 * Queues loadable resources and loads them in a batch, choosing a content manager for each
 * resource pool. Global and Core resources go to the two managers built here, and every other pool
 * goes to the loader the caller passes in. registerResource only queues; LoadPendantResources
 * loads the resources that are not yet ready and then empties the queue. Unloading the Global
 * manager is requested with MarkGlobalPoolForRelease and happens at the next
 * UnloadGlobalPoolIfPendant call.
 */
#region Using directives

#region System
using System.Collections.Generic;
#endregion

#region XNA Framework
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

#endregion

namespace Tomahawk.Runtime.Resources
{
    public class ResourceManager
    {
        #region Enumeration
        /// <summary>
        /// GameState resources, and those of the game's pools (Game to Video), use the loader passed
        /// to LoadPendantResources. Global and Core resources use managers owned by this class.
        /// </summary>
        public enum ResourcePool { GameState, Global, Core, Game, Level, World, Dynamic, Pendant, Scene, UnLoad, Video };
        #endregion

        #region Variables
        private GraphicsDevice graphicsDevice;
        private List<ILoadableResource> resources;
        private ContentManager globalContentManager;
        private ContentManager coreContentManager;
        /// <summary>
        /// Set by MarkGlobalPoolForRelease and cleared once the global manager is unloaded, so
        /// repeated requests unload it only once.
        /// </summary>
        private bool pendantGlobalPoolRelease = false;
        #endregion

        #region Getters/Setters
        public ContentManager GlobalContentManager
        {
            get { return globalContentManager; }
        }

        public ContentManager CoreContentManager
        {
            get { return coreContentManager; }
        }
        #endregion


        #region Constructors
        public ResourceManager(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            resources = new List<ILoadableResource>();
            // Both managers share the engine's service provider but keep separate asset caches, so
            // unloading one leaves the other's assets loaded.
            globalContentManager = new ContentManager(Engine.Instance.Services);
            coreContentManager = new ContentManager(Engine.Instance.Services);
        }
        #endregion

        #region Internal library use methods
        internal void registerResource(ILoadableResource newResource)
        {
            resources.Add(newResource);
        }

        /// <summary>
        /// Counts queued resources, whether ready or not; it drops to 0 after each
        /// LoadPendantResources call.
        /// </summary>
        public int TotalPendantResources
        {
            get { return resources.Count; }
        }

        public int LoadedResources
        {
            get;
            private set;
        }

        /// <summary>
        /// Example: with five queued resources of which two are already ready, LoadedResources ends
        /// at 3 and all five are cleared from the queue. Ready ones are dropped, not kept for a
        /// later call.
        /// </summary>
        public void LoadPendantResources(ContentManager loader)
        {
            LoadedResources = 0;
            foreach (ILoadableResource resource in resources)
            {
                if (!resource.IsReady)
                {
                    if (resource.ResourcePool != ResourcePool.Global && resource.ResourcePool != ResourcePool.Core)
                    {
                        resource.LoadContents(graphicsDevice, loader);
                    }
                    else if (resource.ResourcePool == ResourcePool.Global)
                    {
                        resource.LoadContents(graphicsDevice, globalContentManager);
                    }
                    else if (resource.ResourcePool == ResourcePool.Core)
                    {
                        resource.LoadContents(graphicsDevice, coreContentManager);
                    }
                    LoadedResources++;
                }
            }
            resources.Clear();
        }

        public void MarkGlobalPoolForRelease()
        {
            pendantGlobalPoolRelease = true;
        }

        internal void UnloadGlobalPoolIfPendant()
        {
            if (pendantGlobalPoolRelease)
            {
                globalContentManager.Unload();
                pendantGlobalPoolRelease = false;
            }
        }

        #endregion


    }
}
