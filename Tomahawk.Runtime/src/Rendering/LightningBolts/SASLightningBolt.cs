/*
 * A material that pairs a loaded SASEffect with a LightningDescriptor exposed read-only;
 * EffectFile holds the content path string for the lightning shader.
 */
using Tomahawk.Runtime.Rendering.Materials;

namespace Tomahawk.Runtime.Rendering.LightningBolts
{
    public class SASLightningBolt : SASMaterial
    {
        public const string EffectFile = @"Tomahawk.Content\Materials\HLSL\LightningBolt";

        protected LightningDescriptor behaviour;

        public LightningDescriptor Behaviour
        {
            get { return behaviour; }
        }

        public SASLightningBolt(SASEffect effect, LightningDescriptor behaviour)
            : base(effect)
        {
            this.behaviour = behaviour;
        }
    };
}
