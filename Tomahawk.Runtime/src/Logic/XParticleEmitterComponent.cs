using System;
using Tomahawk.Runtime.Scene;
using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Rendering.Particles;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Logic;
using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Logic
{
	public class XParticleEmitterComponent : XRenderableComponent
    {
		public class ParticleEmitter
		{
			// Data
			[XmlAttribute("pool")]
            public ResourceManager.ResourcePool ResourcePool;

			[XmlElement( "Name" )]
			public string name = String.Empty;

			[XmlElement( "Settings" )]
			public string settings = String.Empty;

			[XmlElement( "ParticlesPerSecond" )]
			public float particlesPerSecond;

			[XmlElement( "Source" )]
			public ParticleSource source;

			[XmlElement( "Enabled" )]
			public bool enabled;

			[XmlElement( "RenderGroups" )]
			public string RenderGroups 
			{
				get { return renderGroups; }
				set 
				{
					renderGroups = value;
					if( null != sceneNode )
						sceneNode.RenderGroupNames = RenderGroups;
				}
			}
			protected string renderGroups = "Color";

			private SceneNode sceneNode;

			private ParticleSystem particleSystem;

			private float timeBetweenParticles;

			private float timeLeftOver;

			public bool IsReady
			{
				get
				{
					return particleSystem != null && particleSystem.IsReady;
				}
			}

			private Vector3 previousPosition = Vector3.Zero;

			public Vector3 PreviousPosition 
			{
				get { return previousPosition; }
				set { previousPosition = value; }
			}

			public ParticleSystem ParticleSystem
			{
				get { return particleSystem; }
			}

			public void Initialize( SceneNode node )
			{
				if( null != node )
				{
					particleSystem = new ParticleSystem( settings,ResourcePool );
					// A rate of zero or less gives an interval of Single.MaxValue, so the emission
					// loop never runs and nothing is spawned.
					timeBetweenParticles = particlesPerSecond > 0f ? 1f / particlesPerSecond : Single.MaxValue;
					previousPosition = Vector3.Zero;
					sceneNode = node.CreateChildSceneNode();
					sceneNode.Attach( particleSystem );
					sceneNode.RenderGroupNames = RenderGroups;
				}
			}

			/// <summary>
			/// Update the particle
			/// </summary>
			/// <param name="worldMatrix">the emitter world transform matrix</param>
			public void Update( ref Matrix worldMatrix, float elapsedTime )
			{
				// Get current emitter position
				Vector3 currentPosition = worldMatrix.Translation;

				// Update
				if( null != source && elapsedTime > 0f )
				{
					// Calc emitter velocity
					Vector3 velocity = ( currentPosition - previousPosition ) / elapsedTime;

					// We always update, because we need to manage time-based emission
					float effectiveElapsedTime = timeLeftOver + elapsedTime;
					// The offset starts negative by the carried-over time, so the first particle
					// lands where the previous frame's remainder left off.
					float effectiveTimeOffset = -timeLeftOver;
					// Emits one particle per full interval; for example 10 particles per second
					// (interval 0.1) with 0.05 left over and a 0.23 frame gives an effective time
					// of 0.28, so two particles at offsets 0.05 and 0.15, and 0.08 carried
					// forward.
					while (effectiveElapsedTime > timeBetweenParticles)
					{
						effectiveTimeOffset += timeBetweenParticles;
						effectiveElapsedTime -= timeBetweenParticles;

						// If enabled
						if( enabled )
						{
							// Update relative values
							float relativeTime = effectiveTimeOffset / elapsedTime;
							// Places each particle along the path moved this frame, so fast
							// emitters leave an even trail instead of a clump at the current
							// position.
							worldMatrix.Translation = Vector3.Lerp( previousPosition, currentPosition, relativeTime );

							// Use emitter frame of reference
							particleSystem.AddParticle( source.GenerateParticlePosition(ref worldMatrix), source.GenerateParticleVelocity(ref worldMatrix) + velocity );
						}
						
						// Reset world matrix for next iteration
						worldMatrix.Translation = currentPosition;
					}
					// The interval is consumed even while disabled, so re-enabling does not
					// release a burst of particles for the time spent off.
					timeLeftOver = effectiveElapsedTime;

					// Update particle system (ignore Time Scale)
					particleSystem.Update( elapsedTime );
				}

				// Store position for next time
				previousPosition = currentPosition;
			}
		}

        // Data
		[XmlElement( "Emitters" )]
		public SerializableList<ParticleEmitter> emitters = new SerializableList<ParticleEmitter>();

        /// <summary>
        /// A negative value means no time limit; only a positive timeout counts down.
        /// </summary>
        protected float timeout = -1f;

        [XmlIgnore]
        public bool Enabled
		{
            // We can never get actual enabled status, as some emitters might
			// be temporarily disabled due to repeat delays etc.
			// So we sort of fake it - return true unless they're all false
			// Bit wasteful in GetValue, but enabled is typically only used after
			// initialization to activate or deactivate.
			get
			{
				// True only when every emitter is enabled; with no emitters this reports true.
				bool result = true;
				for (int i=0;i<this.emitters.Count;++i)
				{
					result &= this.emitters[i].enabled;
				}
				return result;
			}
			set
			{
				for (int i=0;i<this.emitters.Count;++i)
				{
					this.emitters[i].enabled = value;
				}
			}
		}

		/// <summary>
		/// Default constructor - IS REQUIRED!
		/// </summary>
		public XParticleEmitterComponent()
        {
            UpdateRequired = true;
        }

        public void SetTimeout(float seconds)
        {
            timeout = seconds;
        }

        /// <summary>
        /// Ready only when the base resources and every emitter's particle system are ready.
        /// </summary>
        protected override bool checkResourcesReady()
        {
            // Deal with ParticleSystems
			bool emittersReady = true;
			for(int i=0;i<this.emitters.Count;++i) 
			{
				emittersReady &= this.emitters[i].IsReady;
			}

			// return the status of both the superclass and the emitters
			if ( base.checkResourcesReady() ) return emittersReady;

			return false;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            for (int i = 0; i < emitters.Count; i++)
			{
				// Emitters attach under this component's scene node, so it must exist, which is
				// why base.OnInitialize runs first.
				emitters[i].Initialize( SceneNode );
			}
        }

		protected override void OnPostBeginPlay()
		{
			base.OnPostBeginPlay();
			int cEmitters = this.emitters.Count;
			for (int i = 0; i < cEmitters; ++i)
			{
				// Seeding with the start position avoids a huge first-frame velocity and a streak
				// from the origin, since previousPosition starts at zero.
				this.emitters[i].PreviousPosition = this.SceneNode.Position;
			}
		}

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Check if the emitter is time limited
            if (timeout > 0)
            {
                timeout -= elapsedTime;
                // Disables all emitters once; timeout stays at or below zero, so it is not
                // re-checked afterwards.
                if (timeout <= 0.0f)
                {
                    Enabled = false;
                }
            }

            // We need the full transform here
			Matrix worldMatrix = SceneNode.WorldMatrix;

			// Each emitter may change the matrix translation while emitting, and it is restored to
			// the current position before the next emitter runs.
			for (int i = 0; i < emitters.Count; i++)
			{
				emitters[i].Update( ref worldMatrix, elapsedTime );
			}
        }

    }
}
