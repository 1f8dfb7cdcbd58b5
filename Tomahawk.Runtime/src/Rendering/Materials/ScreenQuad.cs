/*
 * Draws a screen-aligned rectangle as two indexed triangles from four vertices held by the
 * instance. The constructor fixes each vertex's texture coordinate and the index order. Render
 * only rewrites the X and Y of the positions from two corner points before drawing, so Z stays 0
 * and an instance holds one quad's positions at a time. Dispose releases the vertex declaration
 * made in the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Tomahawk.Runtime.Rendering.Materials
{
    class ScreenQuad : IDisposable
    {
        VertexDeclaration vertexDecl;

        #region private
        public struct VertexQuad
        {
            public Vector3 Position;
            public Vector3 UVW;

            /// <summary>
            /// Offsets follow the field order: Position at byte 0, then UVW at byte 12, after three
            /// floats.
            /// </summary>
            public static readonly VertexElement[] VertexElements = new VertexElement[] 
            {
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 0),
            };

            /// <summary>
            /// Six 4-byte floats give a 24-byte stride.
            /// </summary>
            public static int SizeInBytes { get { return sizeof(float) * (3 + 3); } }

            public VertexQuad(Vector3 pos, Vector3 uvw)
            {
                Position = pos;
                UVW = uvw;
            }
        }

        VertexQuad[] verts;
        short[] ib;
        #endregion

        public ScreenQuad(GraphicsDevice gd)
        {
            vertexDecl = new VertexDeclaration(VertexQuad.VertexElements);
            verts = new VertexQuad[] 
            { 
                new VertexQuad(new Vector3(), new Vector3(1.0f, 1.0f, 0.0f)), 
                new VertexQuad(new Vector3(), new Vector3(0.0f, 1.0f, 0.0f)),
                new VertexQuad(new Vector3(), new Vector3(0.0f, 0.0f, 0.0f)), 
                new VertexQuad(new Vector3(), new Vector3(1.0f, 0.0f, 0.0f)),
            };

            // Triangles 0-1-2 and 2-3-0 share the diagonal from vertex 0 to vertex 2.
            ib = new short[] { 0, 1, 2, 2, 3, 0 };
        }
        /// <summary>
        /// v1 and v2 are opposite corners: vertex 1 sits at v1 and vertex 3 at v2. So U runs from 0
        /// at v1.X to 1 at v2.X, and V runs from 1 at v1.Y to 0 at v2.Y.
        /// </summary>
        public void Render(Vector2 v1, Vector2 v2, GraphicsDevice gd)
        {
            verts[0].Position.X = v2.X;
            verts[0].Position.Y = v1.Y;

            verts[1].Position.X = v1.X;
            verts[1].Position.Y = v1.Y;

            verts[2].Position.X = v1.X;
            verts[2].Position.Y = v2.Y;

            verts[3].Position.X = v2.X;
            verts[3].Position.Y = v2.Y;

            gd.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, verts, 0, 4, ib, 0, 2, vertexDecl);
        }


        #region IDisposable Members

        public void Dispose()
        {
            if (vertexDecl != null) vertexDecl.Dispose();
        }

        #endregion
    }
}
