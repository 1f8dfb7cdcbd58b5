using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// The values effect parameters are refreshed from by their semantic (see SASParameter): the
    /// camera, the time, the ambient light, and the world matrix and maps of the object being drawn.
    /// </summary>
    public class SASRenderEnvironment
    {
        #region Helper Types
        public struct LightParameters
        {
            public Vector4 ambient;
        }

        /// <summary>
        /// The product of the object's matrices, computed once per object, and the buffers bound last.
        /// </summary>
        public class RenderCache
        {
            internal bool worldViewProjectionValid;
            internal Matrix worldViewProjection;
            internal VertexBuffer vertexBuffer;
            internal IndexBuffer indexBuffer;
            internal int streamOffset;

            /// <summary>
            /// Called when a new frame of commands starts.
            /// </summary>
            public void ResetAll()
            {
                ResetPerObjectMatrices();
                ResetBuffers();
            }

            /// <summary>
            /// Called before each object: its world matrix is new.
            /// </summary>
            public void ResetPerObjectMatrices()
            {
                worldViewProjectionValid = false;
            }

            /// <summary>
            /// Called when other drawing may have bound other buffers.
            /// </summary>
            public void ResetBuffers()
            {
                vertexBuffer = null;
                indexBuffer = null;
                streamOffset = 0;
            }
        }
        #endregion

        #region Fields
        public RenderCache cache = new RenderCache();

        public Texture DiffuseMap;
        public Texture NormalMap;
        public Texture SpecularMap;
        public Texture EnvironmentMap;
        public Texture LightMap;

        public Matrix world = Matrix.Identity;
        public Matrix view = Matrix.Identity;
        public Matrix projection = Matrix.Identity;

        /// <summary>
        /// Seconds since the game started, and seconds since the last frame.
        /// </summary>
        public float time;
        public float elapsedTime;

        public LightParameters light0;
        #endregion

        #region Properties
        public Matrix WorldViewProjection
        {
            get
            {
                if (!cache.worldViewProjectionValid)
                {
                    cache.worldViewProjection = world * view * projection;
                    cache.worldViewProjectionValid = true;
                }
                return cache.worldViewProjection;
            }
        }
        #endregion
    }
}
