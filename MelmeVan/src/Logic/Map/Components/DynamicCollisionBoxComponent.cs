/*
 * Gives a player pawn a rectangular Farseer body and geometry, and keeps it upright with a
 * fixed-angle joint. The geometry's collision callback records each contact and whether it touched
 * a walkable static box. The physics manager's after-update event then raises OnSeparation and
 * clears those flags. So CollidedWithWalkable can only be read between a step's collision
 * callbacks and the end of the OnSeparation handlers. MoveTo and CopyPosition let the owner
 * teleport the body and read its position, and OnBeforeDestroy undoes the event subscription and
 * frees the Farseer objects.
 */
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Tomahawk.Runtime;
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime.Rendering.Materials;

using Tomahawk.Runtime.Physics2D;
using Tomahawk.Runtime.Logic;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Collisions;

using Tomahawk.Serialization.SerialBoost;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;

using MelmeVan.Logic.Pawns;

namespace MelmeVan.Logic.Map.Components
{
    public class DynamicCollisionBoxComponent : XComponent
    {
        /// <summary>
        /// Starting position in physics space, applied once in OnInitialize; later moves go through
        /// MoveTo.
        /// </summary>
        public float PositionX;
        public float PositionY;
        public float Width;
        public float Height;
        /// <summary>
        /// Initial rotation only; the fixed-angle joint created in OnInitialize targets angle 0.
        /// </summary>
        public float Rotation = 0.0f;

        public bool DebugPresentation = false;
        public string DebugTextureName;
        public Vector4 DebugSpriteUvs = new Vector4();
        public int DebugTextureSizeX;
        public int DebugTextureSizeY;

        /// <summary>
        /// The field initializer reads the simulator when the object is constructed, and
        /// OnInitialize reads it again before any body is created.
        /// </summary>
        PhysicsSimulator sim = Engine.Instance.Physics2DManager.Simulator;
        Body physicsBody;
        Geom geomBody;
        FixedAngleJoint jointBody;

        XMaterialPlaneComponent debugPlane;

        public delegate void CollsisionDelegate();
        public event CollsisionDelegate OnSeparation;

        private PlayerController playerCtrl;

        /// <summary>
        /// Set by onCollision during a physics step and cleared by Physics2DManager_OnAfterUpdate
        /// once that step finishes.
        /// </summary>
        private bool collidedInLastUpdate;
        public bool CollidedWithWalkable { get { return collidedWithWalkable; } }
        private bool collidedWithWalkable;

        /// <summary>
        /// The body must exist before the geometry, because the geometry is attached to it. The
        /// parent must be a PlayerPawn whose Controller is a PlayerController, otherwise the member
        /// access on the last line throws.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            sim = Engine.Instance.Physics2DManager.Simulator;
            physicsBody = BodyFactory.Instance.CreateRectangleBody(sim, Width, Height, 1f);
            physicsBody.Position = new Vector2(PositionX, PositionY);
            physicsBody.Rotation = Rotation;
            geomBody = GeomFactory.Instance.CreateRectangleGeom(sim, physicsBody, Width, Height);
            geomBody.OnCollision = onCollision;
            // Zero restitution and friction mean the box neither bounces off nor drags along what
            // it touches.
            geomBody.RestitutionCoefficient = 0;
            geomBody.FrictionCoefficient = 0;

            jointBody = JointFactory.Instance.CreateFixedAngleJoint(sim, physicsBody);
            // With a target angle of 0 and a full bias factor, the joint pulls the body back to
            // upright after every step.
            jointBody.TargetAngle = 0;
            jointBody.BiasFactor = 1.0f;

            // Removed again in OnBeforeDestroy, so the handler never runs against disposed physics
            // objects.
            Engine.Instance.Physics2DManager.OnAfterUpdate += Physics2DManager_OnAfterUpdate;

            playerCtrl = (parent as PlayerPawn).Controller as PlayerController;
        }

        /// <summary>
        /// OnSeparation fires after any step in which at least one contact was recorded. The
        /// walkable flag is cleared only after the handlers run, so they can still read
        /// CollidedWithWalkable.
        /// </summary>
        void Physics2DManager_OnAfterUpdate()
        {
            if (collidedInLastUpdate)
            {
                if (OnSeparation != null)
                {
                    OnSeparation();
                }
                collidedInLastUpdate = false;
                collidedWithWalkable = false;
            }
        }
        
        /// <summary>
        /// Every branch returns true, so the simulator keeps the contact. While the game is paused
        /// or the player is frozen, nothing is recorded.
        /// </summary>
        bool onCollision(Geom g1, Geom g2, ContactList clist)
        {
            if (XWorld.Instance.IsGamePaused || playerCtrl.Frozen)
            {
                return true;
            }

            collidedInLastUpdate = true;

            StaticCollisionBoxComponent staticBox = null;

            // Either geometry can be this box's own, so the Tag of the other one is checked for a
            // static collision box.
            if (g1 == geomBody)
            {
                staticBox = g2.Tag as StaticCollisionBoxComponent;
            }

            if (g2 == geomBody)
            {
                staticBox = g1.Tag as StaticCollisionBoxComponent;
            }

            if (staticBox != null && staticBox.Walkable)
            {
                collidedWithWalkable = true;
            }

            return true;
        }

        /// <summary>
        /// Builds a collision-layer plane on the parent MapElement. It is scaled so that the
        /// texture covers Width by Height; for example, Width 64 with a texture 32 wide gives an X
        /// scale of 2.
        /// </summary>
        private void createDebugPresentation()
        {
            MapElement parentME = (parent as MapElement);
            debugPlane = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), parentME, "", "");

            debugPlane.Material.MaterialName = @"Map_Material@MelmeVan.Content\Materials\Game";
            debugPlane.Material.DiffuseMapName = DebugTextureName;
            debugPlane.Layer = RenderManager.Layers.Collision;

            debugPlane.Initialize();

            parentME.AddComponent(debugPlane);

            setDebugPlanePosition();
        }

        private void setDebugPlanePosition()
        {
            debugPlane.SceneNode.Scale = new Vector3(Width / DebugTextureSizeX, Height / DebugTextureSizeY, 1);
        }

        /// <summary>
        /// Force, torque, impulse and velocity are cleared before repositioning, so the teleported
        /// body carries no momentum into the next step.
        /// </summary>
        public void MoveTo(float newX, float newY)
        {
            physicsBody.ClearForce();
            physicsBody.ClearTorque();
            physicsBody.ClearImpulse();
            physicsBody.LinearVelocity.X = 0;
            physicsBody.LinearVelocity.Y = 0;
            physicsBody.Position = new Vector2(newX, newY);
        }

        public void CopyPosition(out float currentX, out float currentY)
        {
            currentX = physicsBody.Position.X;
            currentY = physicsBody.Position.Y;
        }

        /// <summary>
        /// The handler is unsubscribed first. The joint is then disposed before the geometry and
        /// the body it depends on.
        /// </summary>
        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            Engine.Instance.Physics2DManager.OnAfterUpdate -= Physics2DManager_OnAfterUpdate;
            jointBody.Dispose();
            geomBody.Dispose();
            physicsBody.Dispose();
            jointBody = null;
            geomBody = null;
            physicsBody = null;
            sim = null;
        }

        public bool DoSingleCollide(Geom geom)
        {
            return geomBody.Collide(geom);
        }

        public void Enable(bool value)
        {
            physicsBody.Enabled = value;
        }

        private IntShaderParam dynParam_SizeX;
        private IntShaderParam dynParam_SizeY;
        private Vector4ShaderParam dynParam_SpriteUvs;

        /// <summary>
        /// Adds per-quad shader parameters named TxSizeX, TxSizeY and SpriteUvs to the given plane;
        /// updateDynShaderParams pushes the debug texture size and UVs into them.
        /// </summary>
        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        private void updateDynShaderParams()
        {
            dynParam_SizeX.Set(ref DebugTextureSizeX);
            dynParam_SizeY.Set(ref DebugTextureSizeY);
            dynParam_SpriteUvs.Set(ref DebugSpriteUvs);
        }
    }
}
