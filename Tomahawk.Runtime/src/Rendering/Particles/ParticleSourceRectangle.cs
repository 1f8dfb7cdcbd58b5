using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace Tomahawk.Runtime.Rendering.Particles
{
    /// <summary>
    /// Generates particles at random points of a Width x Depth rectangle centred on the emitter,
    /// lying in the local XZ plane like ParticleSourceCircle.
    /// </summary>
    public class ParticleSourceRectangle : ParticleSource
    {
        [XmlElement("Velocity")]
        public Vector3 velocity = Vector3.Zero;

        [XmlElement("Width")]
        public float width;
        [XmlElement("Depth")]
        public float depth;

        public override Vector3 GenerateParticlePosition(ref Matrix worldMatrix)
        {
            Vector3 position = Vector3.Zero;
            position.X = ((float)ParticleSystem.Random.NextDouble() - 0.5f) * width;
            position.Z = ((float)ParticleSystem.Random.NextDouble() - 0.5f) * depth;
            return Vector3.Transform(position, worldMatrix);
        }

        public override Vector3 GenerateParticleVelocity(ref Matrix worldMatrix)
        {
            return Vector3.TransformNormal(AddNoiseToVelocity(ref velocity), worldMatrix);
        }
    }
}
