#region Using directives
using System;

using XMas;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion


namespace Tomahawk.Runtime.Rendering.Particles
{
    /// <summary>
    /// Describes all the tweakable settings which control the appearance
    /// of a particle system. While we specify these values as a class in C#,
    /// the actual .cs file containing this class is not part of our actual
    /// game project. Instead, the settings are handed to the ParticleProcessor
    /// content pipeline extension, which reads an instance of this class
    /// from the .x format, and stores it in a binary .xnb file as a
    /// ParticleSettingsContent object. At runtime, the ParticleSettingsReader
    /// recreates an instance of this class from the binary .xnb data, so in the
    /// final game, the class defined here is mostly unnecessary. It exists purely
    /// to provide an object model for the Content Pipeline to serialize.
    /// </summary>
    public class ParticleSettings : ICloneable
    {
        /// <summary>
        /// The name of the texture used to render particles.
        /// </summary>
        public string TextureName;


        /// <summary>
        /// Name of a TextureAtlas asset (optional)
        /// </summary>
        /// <remarks>
        /// If specified, particles will be selected from an atlas, and the 
        /// TextureName property will be ignored in favor of texture name
        /// in the atlas.
        /// </remarks>
        public string AtlasName;


        /// <summary>
        /// For randomly chosen atlas identifier within atlas, item should 
        /// be "yellow" and all items should match format like "yellow-3", "yellow-5"...
        /// </summary>
        public string AtlasPrefix;


        /// <summary>
        /// Desired particle size limits for the system. If the system scales its
        /// particles, they will fall within this range.
        /// </summary>
        [XmlRange(0, 30)]
        public Vector2 SizeRange = new Vector2(1, 10);


        /// <summary>
        /// Lifetime controls how long particles stay active
        /// </summary>
        [XmlRange(0, 200)]
        public float Lifetime = 60;


        /// <summary>
        /// For randomly varying lifetime, this value can be used
        /// to specify the +/- range around Lifetime value.
        /// </summary>
        public float LifetimeVariance;


        /// <summary>
        /// Speed controls the absolute initial velocity, positively-exclusive
        /// </summary>
        [XmlRange(-400, 400)]
        public Vector2 InitialSpeed = new Vector2(100, 200);


        /// <summary>
        /// Defines the max velocity a particle emitted from this particle 
        /// system can attain. Setting this value is recommended to avoid 
        /// the use of "slow in / slow out" motion for short-lived particles.
        /// </summary>
        [XmlRange(0, 1000)]
        public float MaxSpeed = 1000;


        /// <summary>
        /// EmitterVelocityStrength is the extra speed potentially conferred to a particle from
        /// the emitter's currently velocity. Use 1.0 to have full effect, 0.0 to disable this
        /// behavior.
        /// </summary>
        public float EmitterVelocitySensitivity = 0f;


        /// <summary>
        /// The direction away from the initial particle position. Should
        /// be normalized.
        /// </summary>
        public Vector3 Direction = new Vector3(0, 1, 0);


        /// <summary>
        /// Horizontal and vertical spread dispersion/angle away from the direciton
        /// defined in the PartilceSystem. 
        /// </summary>
        [XmlRange(0, MathHelper.TwoPi)]
        public Vector2 DirectionSpread = new Vector2(MathHelper.Pi / 3, MathHelper.Pi / 3);


        /// <summary>
        /// Controls how rapidly particles decelerate with the help of drag-like
        /// forces on the particles.
        /// </summary>
        /// <remarks>This value should ideally be no lower than the SpeedDeccelRange</remarks>
        public float DragCoefficient = 0f;


        /// <summary>
        /// For particles with random attributes, this setting lets to specify
        /// amount of "random" -ness to apply.
        /// </summary>
        [XmlRange(0, 1)]
        public float RandomCoefficient = 0f;
        

        /// <summary>
        /// Starting rotation in radians, limited to 0..2π by XmlRange.
        /// </summary>
        [XmlRange(0, MathHelper.TwoPi)]
        public float InitialAngle = 0f;


        /// <summary>
        /// Rotation speed, limited to 0..32 by XmlRange.
        /// </summary>
        [XmlRange(0, 32)]
        public float AngularSpeed = 0f;


        /// <summary>
        /// Spread applied to AngularSpeed. It has no range attribute.
        /// </summary>
        public float AndularSpeedVariance = 0f;


        /// <summary>
        /// Acceleration acts like wind, it applies a directional force to all
        /// particles within the system, regardless of their mass values.
        /// </summary>
        public Vector3 Acceleration = new Vector3(0, 0, 0);


        // Controls how the particle fades in/out.
        /// <summary>
        /// Time particle takes to fade back in after respawning after its lifetime
        /// ends. Fade-in maps to the alpha channel */
        /// </summary>
        [XmlRange(0,4)]
        public float FadeInTime = 0.25f;

        
        /// <summary>
        /// Time particle takes to fade out after its lifetime ends. Fade-out maps
        /// to the alpha channel 
        /// </summary>
        [XmlRange(0, 4)]
        public float FadeOutTime = 4;


        /// <summary>
        /// Separate from FadeInTime and FadeOutTime, and it has no range attribute.
        /// </summary>
        public float FadeTime = 0;


        /// <summary>
        /// Distance limited to 0..100 by XmlRange. 0 is the default.
        /// </summary>
        [XmlRange(0, 100)]
        public float FadeOutDistance = 0;


        /// <summary>
        /// Distance limited to 0..100 by XmlRange. 0 is the default.
        /// </summary>
        [XmlRange(0, 100)]
        public float FadeInDistance = 0;


        /// <summary>
        /// Particle color tint values. Final color is mix of ColorStart, ColorSecond and ColorEnd
        /// </summary>
        public Color ColorStart;
        /// <summary>
        /// Middle colour of the three-way mix. See ColorMixOffset for how the mix point shifts.
        /// </summary>
        public Color ColorSecond;
        public Color ColorEnd;
        

        /// <summary>
        /// Controls how the particle color shift occurs. 0 implies ColorStart maps to 
        /// 0.5, thus ParticleTime of 0.50 or less always maps to ColorStart. ColorMixOffset == 1
        /// means ColorEnd maps to 0.5, thus ParticleTime of 0.50 or less always maps to 
        /// ColorEnd
        /// </summary>
        [XmlRange(0,1)]
        public float ColorMixOffset = 0f;


        /// <summary>
        /// Compared against CreationRate * Lifetime. For example, a rate of 10 and a lifetime of 60
        /// gives 600, so Count must exceed 600 to keep every particle alive.
        /// </summary>
        public int Count = 1;


        /// <summary>
        /// Rate at which to create new particles, which means lifetime needs to be 
        /// extended to maximize number of active particles (assuming CreationRate * Lifetime < count)
        /// </summary>
        [XmlRange(0, 300)]
        public int CreationRate = 0;


        /// <summary>
        /// Duration for emitter. This is similar to the Lifetime parameter, but 
        /// controls the time at which no more new particles spawn (while running)
        /// Set to zero for continuous emitters
        /// </summary>
        [XmlRange(0, 3600)]
        public float EmitterDuration = 0;        


        /// <summary>
        /// The number of times to loop the emitter. Set to 0 to loop forever.
        /// Does not apply when the emitter is associated with a particle system.
        /// </summary>
        public int EmitterLoopCount = 0;


        /// <summary>
        /// Instance reference to emitter component. Each emitter is unique per particle system and
        /// encompasses spawning characteristics such as speed, direction, location etc....
        /// </summary>
        public SASParticleEmitter Emitter = null;


        /// <summary>
        /// Names the blending function we will use for combining particles with the background
        /// </summary>
        public RenderBlend RenderMode = RenderBlend.AlphaBlend;


        /// <summary>
        /// Name of these settings inside their collection file ("name@file" loads them).
        /// </summary>
        public string name;


        /// <summary>
        /// Technique of the particle effect to draw with.
        /// </summary>
        public string Technique = "Particles";


        /// <summary>
        /// Seconds a particle lives; the effect fades it over that time, which each particle runs
        /// through up to 1 + DurationRandomness times faster.
        /// </summary>
        public float Duration = 1;
        public float DurationRandomness = 0;


        /// <summary>
        /// Constant acceleration, and the fraction of its start velocity a particle keeps at the end.
        /// </summary>
        public Vector3 Gravity = Vector3.Zero;
        public float EndVelocity = 1;


        /// <summary>
        /// Each particle takes a random color, rotation speed and sizes between these limits.
        /// </summary>
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;
        public float MinStartSize = 1;
        public float MaxStartSize = 1;
        public float MinEndSize = 1;
        public float MaxEndSize = 1;

               
        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies every field shallowly: value types and strings are copied as they
        /// stand. The clone gets an emitter of its own (an emitter holds no state), as each particle
        /// system has its own.
        /// </summary>
        public object Clone()
        {            
            ParticleSettings newSettings = (ParticleSettings)this.MemberwiseClone();
            if (Emitter != null)
            {
                newSettings.Emitter = new SASParticleEmitter();
            }
            return newSettings;
        }

        #endregion
    }
}
