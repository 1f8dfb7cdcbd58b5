using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Rendering.Materials
{
    /// <summary>
    /// SAS script state. The scripts themselves do not survive MonoGame's effect format (see
    /// SASTechnique); what remains is the context a draw runs in.
    /// </summary>
    public class SASScript
    {
        /// <summary>
        /// Everything one draw call needs: who draws, with which pass, and the primitives.
        /// </summary>
        public struct Context
        {
            public static readonly Context EmptyContext = new Context();

            public SASRenderEnvironment sasEnvironment;
            public SASEffect sasEffect;
            public SASTechnique sasTechnique;
            /// <summary>
            /// The pass being drawn, set by the technique.
            /// </summary>
            public EffectPass sasPass;
            public PrimitiveType primitiveType;
            /// <summary>
            /// Added to every index when indexed, else the first vertex drawn.
            /// </summary>
            public int baseVertex;
            public int numVertices;
            public bool indexedVertices;
            public int startIndex;
            public int primitiveCount;
            public GraphicsDevice device;
        }
    }
}
