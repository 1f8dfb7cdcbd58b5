using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Rendering.Interfaces;
using Tomahawk.Runtime.Rendering.Materials;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Rendering.Objects
{
    /// <summary>
    /// A unit quad (corners at ±0.5 in X and Y, texture coordinates (0,0) top left to (1,1) bottom
    /// right) drawn with a material in one render layer. Every quad shares one vertex and one index
    /// buffer; the material's effect gives the quad its size and texture cell, from the dynamic
    /// shader parameters pushed right before it draws.
    /// </summary>
    public class MaterialQuad : Entity, IRenderable
    {
        #region Fields
        private static VertexBuffer sharedVertices;
        private static IndexBuffer sharedIndices;

        private SASMaterial.MaterialDefinition definition;
        private RenderManager.Layers layer;
        private SASMaterial material;
        private ShaderParameterUpdater dynamicShaderParameters = new ShaderParameterUpdater();
        private int diffuseMapWidth;
        private int diffuseMapHeight;
        #endregion

        #region Properties
        public VertexBuffer Vertices
        {
            get { return sharedVertices; }
        }

        public IndexBuffer Indices
        {
            get { return sharedIndices; }
        }

        public VertexDeclaration Declaration
        {
            get { return VertexPositionTexture.VertexDeclaration; }
        }

        /// <summary>
        /// Size in pixels of the diffuse map; 0 until the quad is loaded.
        /// </summary>
        public int DiffuseMapWidth
        {
            get { return diffuseMapWidth; }
        }

        public int DiffuseMapHeight
        {
            get { return diffuseMapHeight; }
        }

        /// <summary>
        /// Parameters of this quad alone, applied to the shared effect each time it draws.
        /// </summary>
        public ShaderParameterUpdater DynamicShaderParameters
        {
            get { return dynamicShaderParameters; }
        }
        #endregion

        public MaterialQuad(SASMaterial.MaterialDefinition definition, RenderManager.Layers layer, ResourceManager.ResourcePool pool)
        {
            this.definition = definition;
            this.layer = layer;
            this.resourcePool = pool;
        }

        /// <summary>
        /// Loads the material named by the definition and its diffuse map.
        /// </summary>
        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            material = Engine.Instance.MaterialManager.Load<SASEffect>(definition.MaterialName, contentManager);
            if (material == null)
                return false;

            if (definition.DiffuseMapName != null)
            {
                Texture2D diffuseMap = contentManager.Load<Texture2D>(definition.DiffuseMapName);
                material.DiffuseMap = diffuseMap;
                diffuseMapWidth = diffuseMap.Width;
                diffuseMapHeight = diffuseMap.Height;
            }

            if (sharedVertices == null)
            {
                sharedVertices = new VertexBuffer(graphics, VertexPositionTexture.VertexDeclaration, 4, BufferUsage.WriteOnly);
                sharedVertices.SetData(new VertexPositionTexture[]
                {
                    new VertexPositionTexture(new Vector3(-0.5f, 0.5f, 0.0f), new Vector2(0.0f, 0.0f)),
                    new VertexPositionTexture(new Vector3(0.5f, 0.5f, 0.0f), new Vector2(1.0f, 0.0f)),
                    new VertexPositionTexture(new Vector3(0.5f, -0.5f, 0.0f), new Vector2(1.0f, 1.0f)),
                    new VertexPositionTexture(new Vector3(-0.5f, -0.5f, 0.0f), new Vector2(0.0f, 1.0f)),
                });
                // Both triangles wind clockwise seen from +Z.
                sharedIndices = new IndexBuffer(graphics, IndexElementSize.SixteenBits, 6, BufferUsage.WriteOnly);
                sharedIndices.SetData(new short[] { 0, 1, 2, 0, 2, 3 });
            }
            return true;
        }

        /// <summary>
        /// Queues the quad in its layer; nothing is queued before it is loaded.
        /// </summary>
        public void Render(ref Matrix worldMatrix, GraphicsDevice myDevice)
        {
            if (!IsReady)
                return;

            RenderManager renderManager = Engine.Instance.RenderManager;
            RenderCommand command = renderManager.BuildRenderCommand(this, ref worldMatrix, material);
            command.dynamicParameters = dynamicShaderParameters;
            renderManager.AddCommand(command, layer);
        }
    }
}
