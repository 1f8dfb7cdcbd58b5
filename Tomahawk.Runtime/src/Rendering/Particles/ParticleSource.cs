using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace Tomahawk.Runtime.Rendering.Particles
{
    /// <summary>
    /// XmlSerializer reads and writes only the derived types listed here through a ParticleSource
    /// member. Add any new serialized subclass to this list.
    /// </summary>
    [XmlInclude(typeof(ParticleSourceCircle))]
    [XmlInclude(typeof(ParticleSourceSegment))]
    [XmlInclude(typeof(ParticleSourceRectangle))]
    [XmlInclude(typeof(ParticleSourcePoint))]
    public abstract class ParticleSource
    {
        protected ParticleSource()
        {
        }

        /// <summary>
        /// X is the lower bound and Y the upper bound of a random lerp. The zero default adds no
        /// noise. With (1,3) and a draw of 0.5, the noise is 2.
        /// </summary>
        [XmlElement("HorizontalVelocityNoise")]
        public Vector2 HorizontalVelocityNoise = new Vector2();
        [XmlElement("VerticalVelocityNoise")]
        public Vector2 VerticalVelocityNoise = new Vector2();

        public abstract Vector3 GenerateParticlePosition(ref Matrix worldMatrix);
        public abstract Vector3 GenerateParticleVelocity(ref Matrix worldMatrix);

        /// <summary>
        /// System.Random is not thread-safe, and every source shares this one instance.
        /// </summary>
        private static Random random = new Random();
        public static Random Random
        {
            get { return random; }
        }

        protected Vector3 AddNoiseToVelocity(ref Vector3 velocity)
        {
            // Copy the normal velocity to create the output vector.
            Vector3 noisyVelocity = Vector3.Zero;

            // Add horizontal noise to the X and Z components.
            float horizontalNoise = MathHelper.Lerp(

                HorizontalVelocityNoise.X,
                HorizontalVelocityNoise.Y,
                (float)random.NextDouble());

            // Horizontal noise points in a random XZ direction. A noise of 2 at angle π/2 adds
            // about (0, 0, 2). A negative value points the other way.
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;

            noisyVelocity.X = velocity.X + horizontalNoise * (float)Math.Cos(horizontalAngle);
            noisyVelocity.Z = velocity.Z + horizontalNoise * (float)Math.Sin(horizontalAngle);

            // Add vertical noise to the Y component.
            noisyVelocity.Y = velocity.Y + MathHelper.Lerp(
                VerticalVelocityNoise.X,
                VerticalVelocityNoise.Y,
                (float)random.NextDouble());

            return noisyVelocity;
        }
	}


	/// <summary>
	/// Only generates particles on a single point
	/// </summary>
	public class ParticleSourcePoint : ParticleSource
	{
        [XmlElement("Velocity")]
        public Vector3 velocity = Vector3.Zero;

		public ParticleSourcePoint()
		{
		}
		
		public override Vector3 GenerateParticlePosition(ref Matrix worldMatrix)
		{
            // Transforming the origin gives just the world translation.
            return Vector3.Transform(Vector3.Zero, worldMatrix);
		}

        public override Vector3 GenerateParticleVelocity(ref Matrix worldMatrix)
        {
            // TransformNormal applies rotation and scale but not translation, so the object's
            // position does not shift the velocity.
            return Vector3.TransformNormal(AddNoiseToVelocity(ref velocity), worldMatrix);

        }
	}


    /// <summary>
    /// Generates particles in a circular area.
    /// </summary>
    public class ParticleSourceCircle : ParticleSource
    {
        [XmlElement("Velocity")]
        public Vector3 velocity = Vector3.Zero;

        [XmlElement("InnerRadius")]
        public float innerRadius;
        [XmlElement("OuterRadius")]
        public float outerRadius;

        public override Vector3 GenerateParticlePosition(ref Matrix worldMatrix)
        {
            // Calculate a radius and angle from our min/max settings.

            double theta = (ParticleSystem.Random.NextDouble() * Math.PI * 2);
            // Radius is drawn uniformly from the inner to the outer radius. With inner 2, outer 5
            // and a draw of 0.5, the radius is 3.5.
            double radius = innerRadius + (ParticleSystem.Random.NextDouble() * (outerRadius - innerRadius));

            // Pick a random point on the circle edge.

            float circleX = (float)Math.Cos(theta);
            float circleY = (float)Math.Sin(theta);

            Vector3 position = Vector3.Zero;

            // Copy the elliptical random offsets into the position/velocity,
            // which are still flat circles at this point.
            position.X = circleX * (float)radius;
            // The circle lies in the local XZ plane with Y at 0 until the world transform is
            // applied.
            position.Z = circleY * (float)radius;

            return Vector3.Transform(position, worldMatrix);
        }

        public override Vector3 GenerateParticleVelocity(ref Matrix worldMatrix)
        {
            return Vector3.TransformNormal(AddNoiseToVelocity(ref velocity), worldMatrix);
        }
    }
}
