namespace Tomahawk.Runtime.Rendering.Particles
{
    /// <summary>
    /// The emitter a particle settings entry may carry (ParticleSettings.Emitter). Emission is done
    /// by XParticleEmitterComponent from its own ParticleSource, so this holds nothing.
    /// </summary>
    public class SASParticleEmitter
    {
    }
}
