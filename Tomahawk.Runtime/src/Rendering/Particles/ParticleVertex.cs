using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Vector4 = Microsoft.Xna.Framework.Vector4;
using Matrix = Microsoft.Xna.Framework.Matrix;


namespace Tomahawk.Runtime.Rendering.Particles
{
	/// <summary>
    /// The structure used to pass particle information to the particle shader.
    /// This structure matches the vertex declaration and the layout of the
    /// Particle structure.
    /// </summary>
    public struct ParticleVertex
    {
        // Which corner of the particle's quad this vertex is, from (-1,-1) to (1,1); XNA 4.0 has no
        // point sprites, so each particle is drawn as two triangles.
        public Vector2 Corner;


        // Stores the starting position of the particle
        public Vector3 Position;


        // Stores the current velocity of the particle
        public Vector3 Velocity;


        // Each particle has its own random value, which will be passed into the
        // shader and used to drive the particle behavior.
        public Color Random;


        // The particle's age, in seconds since its creation
        public float Time;


        // Describe the layout of this vertex structure.
        public static readonly VertexElement[] VertexElements =
        {
			new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
			new VertexElement(8, VertexElementFormat.Vector3, VertexElementUsage.Position, 1),
            new VertexElement(20, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(32, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(36, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0)
        };

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(VertexElements);


        // Describe the size of this vertex structure.
        public const int SizeInBytes = 40;
    }
}
