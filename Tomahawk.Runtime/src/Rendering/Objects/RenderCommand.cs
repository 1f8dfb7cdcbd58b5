using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Rendering.Materials;

namespace Tomahawk.Runtime.Rendering.Objects
{
    /// <summary>
    /// One queued draw: the buffers, the draw call in context, the world matrix and the material.
    /// RenderManager fills it in BuildRenderCommand and runs it in ExecuteCommands.
    /// </summary>
    public class RenderCommand
    {
        #region Fields
        public IndexBuffer indexBuffer;
        public VertexBuffer vertexBuffer;
        public VertexDeclaration vertexDeclaration;
        /// <summary>
        /// Offset in bytes of the first vertex in the vertex buffer.
        /// </summary>
        public int streamOffset;
        public Matrix world;
        public SASMaterial material;
        /// <summary>
        /// Parameters of this one object, pushed into the shared effect right before it draws.
        /// </summary>
        public ShaderParameterUpdater dynamicParameters;
        public SASScript.Context context;
        #endregion

        /// <summary>
        /// Draws with the material's technique for the current render group. The buffers are bound
        /// only when they differ from the ones the environment cache says are bound.
        /// </summary>
        public bool Execute(SASRenderEnvironment environment, GraphicsDevice device)
        {
            SASTechnique technique = material.Effect.CurrentTechnique;
            if (technique == null)
                return false;

            if (dynamicParameters != null)
                dynamicParameters.Apply(material);

            SASRenderEnvironment.RenderCache cache = environment.cache;
            if (cache.vertexBuffer != vertexBuffer || cache.indexBuffer != indexBuffer || cache.streamOffset != streamOffset)
            {
                SASEffect.Begin(vertexBuffer, indexBuffer, streamOffset, vertexDeclaration, device);
                cache.vertexBuffer = vertexBuffer;
                cache.indexBuffer = indexBuffer;
                cache.streamOffset = streamOffset;
            }

            context.sasEnvironment = environment;
            context.sasEffect = material.Effect;
            context.sasTechnique = technique;
            context.device = device;
            return technique.DrawMesh(ref context);
        }

        /// <summary>
        /// Drops every reference so a pooled command keeps nothing alive.
        /// </summary>
        public void Clear()
        {
            indexBuffer = null;
            vertexBuffer = null;
            vertexDeclaration = null;
            streamOffset = 0;
            material = null;
            dynamicParameters = null;
            context = SASScript.Context.EmptyContext;
        }
    }
}
