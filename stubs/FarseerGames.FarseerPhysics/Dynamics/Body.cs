// Small replacement for FarseerGames.FarseerPhysics.Dynamics.Body (Farseer Physics 2.x, which no
// package registry serves). A body has a position, a rotation and a linear velocity; the
// simulator moves it by its velocity. It has no force, torque or impulse accumulators: nothing
// in the game applies any, so the Clear methods have nothing to reset.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// A rigid body, made by BodyFactory and moved by its PhysicsSimulator.
    /// </summary>
    public class Body : IDisposable
    {
        #region Fields

        /// <summary>
        /// Velocity in units per second. A field, so that callers can set X and Y one by one.
        /// </summary>
        public Vector2 LinearVelocity;

        private readonly float mass;
        private Vector2 position;
        private float rotation;
        private bool isStatic;
        private bool enabled = true;
        private bool isDisposed;

        #endregion

        #region Properties

        /// <summary>
        /// The centre of the body.
        /// </summary>
        public Vector2 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        /// <summary>
        /// The angle of the body in radians.
        /// </summary>
        public float Rotation
        {
            get { return this.rotation; }
            set { this.rotation = value; }
        }

        /// <summary>
        /// A static body never moves; collisions push only the other body.
        /// </summary>
        public bool IsStatic
        {
            get { return this.isStatic; }
            set { this.isStatic = value; }
        }

        /// <summary>
        /// A disabled body neither moves nor collides.
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        internal float Mass
        {
            get { return this.mass; }
        }

        internal bool IsDisposed
        {
            get { return this.isDisposed; }
        }

        #endregion

        #region Constructors

        internal Body(float mass)
        {
            this.mass = mass;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the pending force. No force is ever applied here, so there is none to clear.
        /// </summary>
        public void ClearForce()
        {
        }

        /// <summary>
        /// Clears the pending torque. No torque is ever applied here, so there is none to clear.
        /// </summary>
        public void ClearTorque()
        {
        }

        /// <summary>
        /// Clears the pending impulse. No impulse is ever applied here, so there is none to clear.
        /// </summary>
        public void ClearImpulse()
        {
        }

        /// <summary>
        /// Takes the body out of its simulator at the next step.
        /// </summary>
        public void Dispose()
        {
            this.isDisposed = true;
        }

        #endregion
    }
}
