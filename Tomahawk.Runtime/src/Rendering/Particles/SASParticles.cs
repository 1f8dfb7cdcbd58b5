#region Using directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Vector4 = Microsoft.Xna.Framework.Vector4;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Matrix = Microsoft.Xna.Framework.Matrix;
using BoundingBox = Microsoft.Xna.Framework.BoundingBox;

using Tomahawk.Runtime.Rendering.Materials;
#endregion


namespace Tomahawk.Runtime.Rendering.Particles
{
    public class SASParticles : SASMaterial
    {
		
		public const string EffectFile = "Tomahawk.Content\\Materials\\HLSL\\Particles";


        protected ParticleSettings settings;
        public ParticleSettings Settings
        {
            get { return settings; }
        }

        #region Constructors
        public SASParticles(SASEffect effect, ParticleSettings settings)
            : base(effect)
        {
            // The settings are cloned so that later edits to the caller's instance do not reach
            // this material. The clone gets its own Emitter.
            this.settings = (ParticleSettings)settings.Clone();
        }
        #endregion

    }
}
