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
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime.Rendering.Materials;

namespace Tomahawk.Runtime.Scene
{
	/// <summary>
	/// Owns the scene tree root, a registry of named nodes, and the lights split by shadow casting.
	/// Cameras are handed to the camera manager.
	/// </summary>
	public class SceneManager
	{
        /// <summary>
        /// The root node of the scene tree.
        /// </summary>
        public SceneNode RootNode
        {
            get { return rootNode; }
        }

        internal delegate bool VisitSceneDelegate(SceneNode node);
        /// <summary>
        /// Flags that indicate what kind of nodes a visitor may be interested in.
        /// </summary>
        [Flags]
        internal enum VisitSceneFlags
        {
            // Don't visit any node.
            None = 0,

            // Visit all nodes.
            AllNodes = 1,

            // Only visit nodes whose IsInAtViewFrustum property is true.
            AllVisibleNodes = 2,

            // Only visit nodes whose WorldBoundingBox.IsValid property is true.
            AllRenderableNodes = 4
        }

        /// <summary>
        /// Dictionary of scene nodes indexed by its unique name.
        /// </summary>
        Dictionary<string, SceneNode> nodeList;

        /// <summary>
        /// List of lights that cast shadows.
        /// </summary>
        List<Light> shadowLightList;

        /// <summary>
        /// List of lights that don't cast shadows.
        /// </summary>
        List<Light> normalLightList;

        /// <summary>
        /// The top level scene node which is the parent of all other scene nodes.
        /// </summary>
        SceneNode rootNode;

        /// <summary>
        /// The world matrix of the root node.
        /// </summary>
        Matrix _RootWorldMatrix = Matrix.Identity;

        /// <summary>
        /// The root is created here, so it exists from construction on.
        /// </summary>
        public SceneManager()
        {
            this.nodeList = new Dictionary<string, SceneNode>();
            this.shadowLightList = new List<Light>();
            this.normalLightList = new List<Light>();
            this.rootNode = SceneNode.CreateRootSceneNode();
        }
	
        public void Update()
        {
            // Reset every frame because the root receives the matrix by ref. Each update then
            // starts from identity, whatever the last one left.
            this._RootWorldMatrix = Matrix.Identity;
            if (this.rootNode != null)
                this.rootNode.Update(ref this._RootWorldMatrix, false);
        }

        /// <summary>
        /// Executes the pre-rendering operations for the scene manager.
        /// </summary>
        /// <param name="device">The active graphics device.</param>
        internal void PreRender(GraphicsDevice device)
        {
            // Copies the active camera's view and projection into the shared render environment.
            // An active camera must exist.
            SASRenderEnvironment environment = Engine.Instance.RenderManager.Environment;
            Camera camera = Engine.Instance.CameraManager.ActiveCamera;
            environment.projection = camera.ProjectionMatrix;
            environment.view = camera.ViewMatrix;
        }

        /// <summary>
        /// Executes the rendering operations for the scene manager.
        /// </summary>
        /// <param name="device">The active graphics device.</param>
        internal void Render(GraphicsDevice device)
        {
            if (this.rootNode != null)
                this.rootNode.Render(device, true);
        }

        /// <summary>
        /// Visits the scene nodes that match the specified flags.
        /// </summary>
        /// <param name="flags">Specifies the types of nodes that should be visited.</param>
        internal void Visit(VisitSceneFlags flags)
        {
            if (this.rootNode != null)
                this.rootNode.Visit(flags);
        }

        /// <summary>
        /// Executes the post-rendering operations for the scene manager.
        /// </summary>
        /// <param name="device">The active graphics device.</param>
        internal void PostRender(GraphicsDevice device)
        {
        }

        /// <summary>
        /// Registers the specified node with a unique name in this scene manager.
        /// </summary>
        /// <param name="node">The node to register.</param>
        /// <param name="nodeName">The unique name to assign to the specified node.</param>
        /// <exception cref="ArgumentException">A node with the same name already exists.</exception>
        internal void RegisterNode(SceneNode node, string nodeName)
        {
            // A null name throws ArgumentNullException.
            this.nodeList.Add(nodeName, node);
        }

        /// <summary>
        /// Unregisters the specified scene node with this scene manager.
        /// </summary>
        /// <param name="node">The node to unregister.</param>
        internal void UnregisterNode(SceneNode node)
        {
            // Locate the key-value pair for the node
            string keyValue = "";

            // The map is keyed by name, so finding a node means a linear scan by value. Removal
            // waits until after the loop, because changing a dictionary during foreach throws.
            // Only the first match is removed.
            foreach (string key in this.nodeList.Keys)
            {
                if (this.nodeList[key] == node)
                {
                    keyValue = key;
                    break;
                }
            }

            // If a key-value pair was located, remove it
            if (keyValue != "")
                this.nodeList.Remove(keyValue);
        }

        /// <summary>
        /// Returns the scene node that matches the specified unique name.
        /// </summary>
        /// <param name="nodeName">The unique name of the scene node to retrieve.</param>
        /// <returns>The scene node that matches the specified unique name.</returns>
        public SceneNode GetNodeByName(string nodeName)
        {    
            // Returns null for an unknown name instead of throwing. A null name throws
            // ArgumentNullException.
            SceneNode node = null;
            this.nodeList.TryGetValue(nodeName, out node); 
            return node;
        }

        /// <summary>
        /// Returns the closest light to the specified world matrix.
        /// </summary>
        /// <param name="worldMatrix">The world transformation matrix from which distance to all lights will be computed.</param>
        /// <param name="isShadowCasting">True to search for the closest light among lights that cast shadows, false to search among lights that don't cast shadows.</param>
        /// <returns>The closest light to the specified world matrix.</returns>
        internal Light GetClosestLight(Matrix worldMatrix, bool isShadowCasting)
        {
            // Store the closest light to the node
            Light nearestLight = null;
            // -1 marks "no light found yet", since real distances are never negative. An empty
            // list returns null.
            float nearestDistanceToLight = -1.0f;

            // Loop all lights
            List<Light> lights = this.normalLightList;
            if (isShadowCasting)
                lights = this.shadowLightList;

            foreach (Light light in lights)
            {
                // Calculate the distance of the current light
                float lightDistance = (light.EyePosition - worldMatrix.Translation).Length();

                if (nearestDistanceToLight == -1.0f)
                {
                    // This is the first light, set it as the closest
                    nearestDistanceToLight = lightDistance;
                    nearestLight = light;
                }
                else if (lightDistance < nearestDistanceToLight)
                {
                    // This light is closer, set it as the closest
                    nearestDistanceToLight = lightDistance;
                    nearestLight = light;
                }
            }
            return nearestLight;
        }

        /// <summary>
        /// Creates a camera and registers it with the camera manager.
        /// </summary>
        /// <param name="viewport">The viewport this camera will draw into.</param>
        /// <param name="name">The name of the new camera.</param>
        public Camera CreateCamera(Viewport viewport, string name)
        {
            Camera camera = new Camera();
            Engine.Instance.CameraManager.AddCamera(camera, name);
            return camera;
        }

        /// <summary>
        /// Creates a light that can affect the illumination of scene nodes.
        /// </summary>
        /// <param name="name">The name to assign to this light.</param>
        /// <param name="castShadows">True to make this light cast shadows.</param>
        /// <returns>The newly created light.</returns>
        public Light CreateLight(string name, bool castShadows)
        {
            // Create the new light
            Light light = new Light();            

            // Insert the light in the appropriate list
            if (castShadows)
                this.shadowLightList.Add(light);
            else
                this.normalLightList.Add(light);

            // Return the new light
            return light;
        }
	}
}
