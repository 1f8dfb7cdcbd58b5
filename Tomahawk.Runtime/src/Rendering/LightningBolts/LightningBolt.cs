using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Rendering.Interfaces;
using Tomahawk.Runtime.Rendering.Objects;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Rendering.LightningBolts
{
    /// <summary>
    /// A lightning bolt from Source to Destination, shaped by its descriptor (see
    /// LightningDescriptor) and reshaped AnimationFramerate times per second. Each segment is drawn
    /// as a band facing the camera: along it the texture coordinate U goes from 0 to 1, across it V.
    /// </summary>
    public class LightningBolt : Entity, IRenderable
    {
        #region Helper Types
        private struct Segment
        {
            public Vector3 Start;
            public Vector3 End;
            public float Width;

            public Segment(Vector3 start, Vector3 end, float width)
            {
                Start = start;
                End = end;
                Width = width;
            }
        }
        #endregion

        #region Fields
        private static Random random = new Random();

        private Vector3 source;
        private Vector3 destination;
        private Vector3 cameraForward;
        private bool enabled = true;
        private string settingsName;
        private SASLightningBolt material;

        private List<Segment> segments = new List<Segment>();
        private List<Segment> nextSegments = new List<Segment>();
        private VertexPositionColorTexture[] vertices;
        private DynamicVertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private bool verticesDirty;
        private float timeToNextShape;
        #endregion

        #region Properties
        /// <summary>
        /// A new source or destination takes effect with the next shape, made on the next Update.
        /// </summary>
        public Vector3 Source
        {
            get { return source; }
            set { source = value; timeToNextShape = 0.0f; }
        }

        public Vector3 Destination
        {
            get { return destination; }
            set { destination = value; timeToNextShape = 0.0f; }
        }

        /// <summary>
        /// The view direction in the bolt's local space; the bands are turned to face it.
        /// </summary>
        public Vector3 CameraForward
        {
            get { return cameraForward; }
            set { cameraForward = value; }
        }

        /// <summary>
        /// A disabled bolt is not drawn.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public VertexBuffer VertexBuffer
        {
            get { return vertexBuffer; }
        }

        public IndexBuffer IndexBuffer
        {
            get { return indexBuffer; }
        }

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexPositionColorTexture.VertexDeclaration; }
        }
        #endregion

        public LightningBolt(Vector3 source, Vector3 destination, Vector3 forward, string settings, ResourceManager.ResourcePool pool)
        {
            this.source = source;
            this.destination = destination;
            this.cameraForward = forward;
            this.settingsName = settings;
            this.resourcePool = pool;
        }

        /// <summary>
        /// Loads the descriptor and effect, and makes buffers for the most segments its topology
        /// can give: each Jitter step doubles the segments, each JitterAndFork step triples them.
        /// </summary>
        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            material = Engine.Instance.LightningBoltManager.Load(settingsName, contentManager);
            if (material == null)
                return false;

            int maxSegments = 1;
            foreach (LightningSubdivisionOp op in material.Behaviour.Topology)
                maxSegments *= op == LightningSubdivisionOp.Jitter ? 2 : 3;

            vertices = new VertexPositionColorTexture[maxSegments * 4];
            short[] indices = new short[maxSegments * 6];
            for (int i = 0; i < maxSegments; i++)
            {
                indices[i * 6 + 0] = (short)(i * 4 + 0);
                indices[i * 6 + 1] = (short)(i * 4 + 1);
                indices[i * 6 + 2] = (short)(i * 4 + 2);
                indices[i * 6 + 3] = (short)(i * 4 + 0);
                indices[i * 6 + 4] = (short)(i * 4 + 2);
                indices[i * 6 + 5] = (short)(i * 4 + 3);
            }
            vertexBuffer = new DynamicVertexBuffer(graphics, VertexPositionColorTexture.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
            indexBuffer = new IndexBuffer(graphics, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
            return true;
        }

        /// <summary>
        /// Makes a new shape when the current one has been shown long enough.
        /// </summary>
        public void Update(float elapsedTime)
        {
            timeToNextShape -= elapsedTime;
            if (timeToNextShape <= 0.0f)
            {
                timeToNextShape = 1.0f / material.Behaviour.AnimationFramerate;
                buildShape();
            }
        }

        /// <summary>
        /// Queues the bolt in the Transparency layer, uploading a new shape first.
        /// </summary>
        public void Render(ref Matrix worldMatrix, GraphicsDevice myDevice)
        {
            if (!enabled || segments.Count == 0)
                return;

            if (verticesDirty)
            {
                vertexBuffer.SetData(vertices, 0, segments.Count * 4, SetDataOptions.Discard);
                verticesDirty = false;
            }
            RenderManager renderManager = Engine.Instance.RenderManager;
            RenderCommand command = renderManager.BuildRenderCommand(this, segments.Count * 4, segments.Count * 2, ref worldMatrix, material);
            renderManager.AddCommand(command, RenderManager.Layers.Transparency);
        }

        /// <summary>
        /// Splits the segments as the topology says, then lays a camera-facing band over each.
        /// </summary>
        private void buildShape()
        {
            LightningDescriptor descriptor = material.Behaviour;
            segments.Clear();
            segments.Add(new Segment(source, destination, descriptor.Width.Max));

            foreach (LightningSubdivisionOp op in descriptor.Topology)
            {
                nextSegments.Clear();
                foreach (Segment segment in segments)
                {
                    float length = (segment.End - segment.Start).Length();
                    Vector3 side = sideOf(segment.End - segment.Start);
                    Vector3 middle = (segment.Start + segment.End) * 0.5f + side * (signedRandom() * descriptor.JitterDeviation * length);
                    nextSegments.Add(new Segment(segment.Start, middle, segment.Width));
                    nextSegments.Add(new Segment(middle, segment.End, segment.Width));

                    if (op == LightningSubdivisionOp.JitterAndFork)
                    {
                        // The fork leaves the midpoint roughly along the segment, turned aside at
                        // random.
                        Vector3 direction = Vector3.Normalize(segment.End - segment.Start) + side * signedRandom();
                        Vector3 end = middle + Vector3.Normalize(direction) * (descriptor.ForkLength * length);
                        nextSegments.Add(new Segment(middle, end, descriptor.Width.Min));
                    }
                }
                List<Segment> swap = segments;
                segments = nextSegments;
                nextSegments = swap;
            }

            Color color = new Color(descriptor.Color.ToVector4() / 255.0f);
            for (int i = 0; i < segments.Count; i++)
            {
                Segment segment = segments[i];
                Vector3 halfWidth = sideOf(segment.End - segment.Start) * (segment.Width * 0.5f);
                vertices[i * 4 + 0] = new VertexPositionColorTexture(segment.Start - halfWidth, color, new Vector2(0.0f, 0.0f));
                vertices[i * 4 + 1] = new VertexPositionColorTexture(segment.Start + halfWidth, color, new Vector2(0.0f, 1.0f));
                vertices[i * 4 + 2] = new VertexPositionColorTexture(segment.End + halfWidth, color, new Vector2(1.0f, 1.0f));
                vertices[i * 4 + 3] = new VertexPositionColorTexture(segment.End - halfWidth, color, new Vector2(1.0f, 0.0f));
            }
            verticesDirty = true;
        }

        /// <summary>
        /// Unit vector across a segment, square to it and to the view direction.
        /// </summary>
        private Vector3 sideOf(Vector3 direction)
        {
            return Vector3.Normalize(Vector3.Cross(direction, cameraForward));
        }

        private static float signedRandom()
        {
            return (float)random.NextDouble() * 2.0f - 1.0f;
        }
    }
}
