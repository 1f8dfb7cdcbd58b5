// Small replacement for FarseerGames.FarseerPhysics.PhysicsSimulator (Farseer Physics 2.x, which
// no package registry serves). It keeps only what the game uses: bodies that move by their
// velocity (plus the gravity given, if any), fixed-angle joints, and rectangle geoms that
// collide as axis-aligned boxes. Overlapping boxes call their OnCollision handlers, and when
// the handlers agree the boxes are pushed apart along the axis of least penetration.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// The world that bodies, geoms and joints made by the factories live in.
    /// </summary>
    public class PhysicsSimulator
    {
        #region Fields

        private readonly List<Body> bodies = new List<Body>();
        private readonly List<Geom> geoms = new List<Geom>();
        private readonly List<FixedAngleJoint> joints = new List<FixedAngleJoint>();
        private Vector2 gravity;
        private bool enabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// While false, Update does nothing.
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A world whose gravity accelerates every dynamic body.
        /// </summary>
        public PhysicsSimulator(Vector2 gravity)
        {
            this.gravity = gravity;
        }

        #endregion

        #region Methods

        internal void Add(Body body)
        {
            this.bodies.Add(body);
        }

        internal void Add(Geom geom)
        {
            this.geoms.Add(geom);
        }

        internal void Add(FixedAngleJoint joint)
        {
            this.joints.Add(joint);
        }

        /// <summary>
        /// Steps the world by dt seconds: drops what was disposed, moves the enabled dynamic
        /// bodies, applies the joints, then finds and resolves the overlaps of geoms.
        /// </summary>
        public void Update(float dt)
        {
            if (!this.enabled)
            {
                return;
            }

            this.bodies.RemoveAll(delegate(Body b) { return b.IsDisposed; });
            this.geoms.RemoveAll(delegate(Geom g) { return g.IsDisposed || g.Body.IsDisposed; });
            this.joints.RemoveAll(delegate(FixedAngleJoint j) { return j.IsDisposed || j.Body.IsDisposed; });

            foreach (Body body in this.bodies)
            {
                if (body.Enabled && !body.IsStatic)
                {
                    body.LinearVelocity += this.gravity * dt;
                    body.Position += body.LinearVelocity * dt;
                }
            }

            foreach (FixedAngleJoint joint in this.joints)
            {
                if (joint.Body.Enabled)
                {
                    joint.Body.Rotation += (joint.TargetAngle - joint.Body.Rotation) * joint.BiasFactor;
                }
            }

            for (int i = 0; i < this.geoms.Count; i++)
            {
                for (int j = i + 1; j < this.geoms.Count; j++)
                {
                    this.collide(this.geoms[i], this.geoms[j]);
                }
            }
        }

        /// <summary>
        /// Tests a pair of geoms; on overlap asks both OnCollision handlers (each gets itself
        /// first) and, if none answers false, separates the pair.
        /// </summary>
        private void collide(Geom a, Geom b)
        {
            Body bodyA = a.Body;
            Body bodyB = b.Body;
            if (bodyA == bodyB || !bodyA.Enabled || !bodyB.Enabled || (bodyA.IsStatic && bodyB.IsStatic))
            {
                return;
            }

            ContactList contacts = a.Intersect(b);
            if (contacts == null)
            {
                return;
            }

            bool resolve = true;
            if (a.OnCollision != null)
            {
                resolve = a.OnCollision(a, b, contacts) && resolve;
            }
            if (b.OnCollision != null)
            {
                resolve = b.OnCollision(b, a, contacts) && resolve;
            }
            if (resolve)
            {
                this.separate(a, b, contacts);
            }
        }

        /// <summary>
        /// Pushes the bodies apart along the contact normal (a static body does not move, two
        /// dynamic ones share the move by mass), then removes the approaching velocity along
        /// the normal (restitution bounces part of it back) and brakes the sliding velocity by
        /// the friction of the pair.
        /// </summary>
        private void separate(Geom a, Geom b, ContactList contacts)
        {
            Body bodyA = a.Body;
            Body bodyB = b.Body;
            float inverseMassA = bodyA.IsStatic ? 0f : 1f / bodyA.Mass;
            float inverseMassB = bodyB.IsStatic ? 0f : 1f / bodyB.Mass;
            float inverseMassSum = inverseMassA + inverseMassB;
            Vector2 normal = contacts.Normal;

            bodyA.Position -= normal * (contacts.Depth * inverseMassA / inverseMassSum);
            bodyB.Position += normal * (contacts.Depth * inverseMassB / inverseMassSum);

            Vector2 relativeVelocity = bodyB.LinearVelocity - bodyA.LinearVelocity;
            float normalSpeed = Vector2.Dot(relativeVelocity, normal);
            if (normalSpeed >= 0f)
            {
                return;
            }

            float restitution = (a.RestitutionCoefficient + b.RestitutionCoefficient) * 0.5f;
            float normalImpulse = -(1f + restitution) * normalSpeed / inverseMassSum;
            Vector2 tangentVelocity = relativeVelocity - normal * normalSpeed;
            float tangentSpeed = tangentVelocity.Length();
            Vector2 impulse = normal * normalImpulse;
            if (tangentSpeed > 0f)
            {
                float friction = (a.FrictionCoefficient + b.FrictionCoefficient) * 0.5f;
                float tangentImpulse = Math.Min(tangentSpeed / inverseMassSum, friction * normalImpulse);
                impulse -= tangentVelocity / tangentSpeed * tangentImpulse;
            }

            bodyA.LinearVelocity -= impulse * inverseMassA;
            bodyB.LinearVelocity += impulse * inverseMassB;
        }

        #endregion
    }
}
