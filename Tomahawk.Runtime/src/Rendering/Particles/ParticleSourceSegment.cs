/*
 * Places each particle at a random point between two local points and moves it into world space by
 * the emitter's matrix.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace Tomahawk.Runtime.Rendering.Particles
{
    /// <summary>
    /// Generates particles at random points of the segment from Start to End.
    /// </summary>
    public class ParticleSourceSegment : ParticleSource
    {
        [XmlElement("Velocity")]
        public Vector3 velocity = Vector3.Zero;

        [XmlElement("Start")]
        public Vector3 start = Vector3.Zero;
        [XmlElement("End")]
        public Vector3 end = Vector3.Zero;

        public override Vector3 GenerateParticlePosition(ref Matrix worldMatrix)
        {
            // NextDouble lies in [0, 1), so the point can equal Start but never quite reaches End.
            Vector3 position = Vector3.Lerp(start, end, (float)ParticleSystem.Random.NextDouble());
            return Vector3.Transform(position, worldMatrix);
        }

        public override Vector3 GenerateParticleVelocity(ref Matrix worldMatrix)
        {
            // TransformNormal drops the matrix's translation, so the velocity is only turned and
            // scaled.
            return Vector3.TransformNormal(AddNoiseToVelocity(ref velocity), worldMatrix);
        }
    }
}
