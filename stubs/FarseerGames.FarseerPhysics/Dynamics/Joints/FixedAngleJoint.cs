// Small replacement for FarseerGames.FarseerPhysics.Dynamics.Joints.FixedAngleJoint (Farseer
// Physics 2.x, which no package registry serves). Each simulator step turns its body towards
// the target angle by the bias factor (1 holds it exactly at the target).
using System;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Holds a body at a fixed angle; made by JointFactory.
    /// </summary>
    public class FixedAngleJoint : IDisposable
    {
        #region Fields

        private readonly Body body;
        private float targetAngle;
        private float biasFactor = 0.2f;
        private bool isDisposed;

        #endregion

        #region Properties

        /// <summary>
        /// The angle, in radians, the body is held at.
        /// </summary>
        public float TargetAngle
        {
            get { return this.targetAngle; }
            set { this.targetAngle = value; }
        }

        /// <summary>
        /// The part of the angle error corrected in each step, from 0 to 1.
        /// </summary>
        public float BiasFactor
        {
            get { return this.biasFactor; }
            set { this.biasFactor = value; }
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

        internal FixedAngleJoint(Body body)
        {
            this.body = body;
            this.targetAngle = body.Rotation;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the joint out of its simulator at the next step.
        /// </summary>
        public void Dispose()
        {
            this.isDisposed = true;
        }

        #endregion
    }
}
