using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Rendering.Interfaces;
using Tomahawk.Runtime.Rendering.Objects;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Rendering.Particles
{
    /// <summary>
    /// Particles made by one settings entry ("name@file", see ParticlesManager). Each particle keeps
    /// where and how fast it started and its age; the particle effect moves, sizes and fades it from
    /// those, so the CPU only ages the particles and drops the ones older than the settings'
    /// Duration. At most the settings' Count particles live at once. A particle is two triangles,
    /// six vertices that differ only in their corner.
    /// </summary>
    public class ParticleSystem : Entity, IRenderable
    {
        #region Fields
        private static Random random = new Random();
        private static readonly Vector2[] corners =
        {
            new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1),
            new Vector2(-1, -1), new Vector2(1, 1), new Vector2(-1, 1)
        };

        private string settingsName;
        private SASParticles material;
        private ParticleVertex[] particles;
        private int activeParticles;
        private DynamicVertexBuffer vertexBuffer;
        #endregion

        #region Properties
        /// <summary>
        /// Shared by all particle sources; not thread-safe.
        /// </summary>
        public static Random Random
        {
            get { return random; }
        }

        public VertexBuffer VertexBuffer
        {
            get { return vertexBuffer; }
        }

        public VertexDeclaration VertexDeclaration
        {
            get { return ParticleVertex.VertexDeclaration; }
        }

        /// <summary>
        /// Number of living particles.
        /// </summary>
        public int ActiveParticles
        {
            get { return activeParticles; }
        }
        #endregion

        public ParticleSystem(string settings, ResourceManager.ResourcePool pool)
        {
            this.settingsName = settings;
            this.resourcePool = pool;
        }

        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            material = Engine.Instance.ParticlesManager.Load(settingsName, contentManager);
            if (material == null)
                return false;

            particles = new ParticleVertex[material.Settings.Count * 6];
            vertexBuffer = new DynamicVertexBuffer(graphics, ParticleVertex.VertexDeclaration, particles.Length, BufferUsage.WriteOnly);
            return true;
        }

        /// <summary>
        /// Starts a particle at a world position. When Count particles already live, the new one is
        /// dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (activeParticles * 6 == particles.Length)
                return;

            Color randomValues = new Color((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
            for (int i = 0; i < 6; i++)
            {
                int vertex = activeParticles * 6 + i;
                particles[vertex].Corner = corners[i];
                particles[vertex].Position = position;
                particles[vertex].Velocity = velocity;
                particles[vertex].Random = randomValues;
                particles[vertex].Time = 0.0f;
            }
            activeParticles++;
        }

        /// <summary>
        /// Ages every particle; one older than Duration dies, and the last living particle takes its
        /// place.
        /// </summary>
        public void Update(float elapsedTime)
        {
            float duration = material.Settings.Duration;
            int particle = 0;
            while (particle < activeParticles)
            {
                float age = particles[particle * 6].Time + elapsedTime;
                if (age > duration)
                {
                    activeParticles--;
                    Array.Copy(particles, activeParticles * 6, particles, particle * 6, 6);
                }
                else
                {
                    for (int i = 0; i < 6; i++)
                        particles[particle * 6 + i].Time = age;
                    particle++;
                }
            }
        }

        /// <summary>
        /// Uploads the living particles and queues them in the Transparency layer.
        /// </summary>
        public void Render(ref Matrix worldMatrix, GraphicsDevice myDevice)
        {
            if (activeParticles == 0)
                return;

            vertexBuffer.SetData(particles, 0, activeParticles * 6, SetDataOptions.Discard);
            RenderManager renderManager = Engine.Instance.RenderManager;
            RenderCommand command = renderManager.BuildRenderCommand(this, 0, activeParticles, ref worldMatrix, material);
            renderManager.AddCommand(command, RenderManager.Layers.Transparency);
        }
    }
}
