// Small replacement for FarseerGames.FarseerPhysics.Collisions.Geom (Farseer Physics 2.x, which
// no package registry serves). A rectangle centred on its body; it collides as the axis-aligned
// box that bounds the rectangle turned by the body's rotation (exact for right angles).
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// The collision shape of a body; made by GeomFactory.
    /// </summary>
    public class Geom : IDisposable
    {
        #region Fields

        /// <summary>
        /// Called by the simulator when this geom overlaps another; a false answer from either
        /// geom's handler leaves the overlap unresolved.
        /// </summary>
        public CollisionEventHandler OnCollision;

        private readonly Body body;
        private readonly float width;
        private readonly float height;
        private float restitutionCoefficient;
        private float frictionCoefficient;
        private object tag;
        private bool isDisposed;

        #endregion

        #region Properties

        /// <summary>
        /// Bounciness, from 0 (none) to 1; a pair uses the mean of its two geoms.
        /// </summary>
        public float RestitutionCoefficient
        {
            get { return this.restitutionCoefficient; }
            set { this.restitutionCoefficient = value; }
        }

        /// <summary>
        /// Friction against sliding; a pair uses the mean of its two geoms.
        /// </summary>
        public float FrictionCoefficient
        {
            get { return this.frictionCoefficient; }
            set { this.frictionCoefficient = value; }
        }

        /// <summary>
        /// Any object the owner wants to find from the geom.
        /// </summary>
        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        internal Body Body
        {
            get { return this.body; }
        }

        internal bool IsDisposed
        {
            get { return this.isDisposed; }
        }

        #endregion

        #region Constructors

        internal Geom(Body body, float width, float height)
        {
            this.body = body;
            this.width = width;
            this.height = height;
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when the two geoms overlap now.
        /// </summary>
        public bool Collide(Geom geometry)
        {
            return this.Intersect(geometry) != null;
        }

        /// <summary>
        /// The contact with another geom, or null when they do not overlap. The normal points
        /// from this geom to the other along the axis of least penetration.
        /// </summary>
        internal ContactList Intersect(Geom other)
        {
            Vector2 offset = other.body.Position - this.body.Position;
            Vector2 reach = this.halfExtents() + other.halfExtents();
            float depthX = reach.X - Math.Abs(offset.X);
            float depthY = reach.Y - Math.Abs(offset.Y);
            if (depthX <= 0f || depthY <= 0f)
            {
                return null;
            }
            if (depthX < depthY)
            {
                return new ContactList(new Vector2(offset.X < 0f ? -1f : 1f, 0f), depthX);
            }
            return new ContactList(new Vector2(0f, offset.Y < 0f ? -1f : 1f), depthY);
        }

        /// <summary>
        /// Half the size of the axis-aligned box around the turned rectangle.
        /// </summary>
        private Vector2 halfExtents()
        {
            float cos = Math.Abs((float)Math.Cos(this.body.Rotation));
            float sin = Math.Abs((float)Math.Sin(this.body.Rotation));
            return new Vector2(cos * this.width + sin * this.height, sin * this.width + cos * this.height) * 0.5f;
        }

        /// <summary>
        /// Takes the geom out of its simulator at the next step.
        /// </summary>
        public void Dispose()
        {
            this.isDisposed = true;
        }

        #endregion
    }
}
