/*
 * Gives a map element a static rectangular collision body in the 2D physics simulator, plus an
 * optional debug plane that draws the rectangle. OnInitialize builds the body and geom from the
 * public position, size and rotation fields unless the element is in editor mode, and it creates
 * the debug plane when DebugPresentation is set. OnPreBeginPlay caches the world's controllers for
 * CheckPlayerProximity and attaches shader parameters to the plane, which OnUpdate then refreshes
 * from the debug fields every frame. Enable switches the body, the plane and updates together, the
 * Editor methods keep the plane placed and out of exports, and OnBeforeDestroy releases the
 * physics objects.
 */
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Map.MapElements;
using Tomahawk.Runtime.Rendering;
using MelmeVan.Logic.Pawns;
using System.Xml.Serialization;

namespace MelmeVan.Logic.Map.Components
{
    /// <summary>
    /// Basic box collision component class. This class will be used to manage collisions on static objects.
    /// </summary>
    public class StaticCollisionBoxComponent : XComponent
    {

        public float PositionX;
        public float PositionY;
        public float Width;
        public float Height;
        public float Rotation;
        public bool Walkable;
        public bool DebugPresentation;
        public string DebugTextureName;
        public Vector4 DebugSpriteUvs;
        public int DebugTextureSizeX;
        public int DebugTextureSizeY;
        public float DebugLayerScale;

        /// <summary>
        /// False until OnInitialize finishes; afterwards it follows the last Enable call.
        /// </summary>
        public bool Enabled{get;private set;}

        private PhysicsSimulator sim = Tomahawk.Runtime.Engine.Instance.Physics2DManager.Simulator;
        private Body physicsBody;
        private Geom geomBody;

        private XMaterialPlaneComponent debugPlane;

        /// <summary>
        /// Filled in OnPreBeginPlay. CheckPlayerProximity reads it, so it can only run after that.
        /// </summary>
        XController[] ctls;

        #region Dynamic parameters
        ShaderParameterUpdater.IntShaderParam dynParam_SizeX;

        ShaderParameterUpdater.IntShaderParam dynParam_SizeY;

        ShaderParameterUpdater.Vector4ShaderParam dynParam_SpriteUvs;
        #endregion

        protected override void OnInitialize()
        {
            base.OnInitialize();

            sim = Engine.Instance.Physics2DManager.Simulator;

            MapElement me = parent as MapElement;

            // Editor mode gets no body or geom, and Enable and OnBeforeDestroy then skip them.
            if (!me.IsEditorMode)
            {

                // The body and the geom below are both Width by Height.
                physicsBody = BodyFactory.Instance.CreateRectangleBody(sim, Width, Height, 1.0f);
                physicsBody.Position = new Vector2(PositionX, PositionY);
                physicsBody.Rotation = Rotation;
                // Static, so the simulator does not move it; the 1.0 passed above is its mass.
                physicsBody.IsStatic = true;

                geomBody = GeomFactory.Instance.CreateRectangleGeom(sim, physicsBody, Width, Height);
                // Zero restitution and friction, so the box adds no bounce and no friction of its
                // own.
                geomBody.RestitutionCoefficient = 0.0f;
                geomBody.FrictionCoefficient = 0.0f;
                // The Tag points back to this component, so code holding the geom can reach it.
                geomBody.Tag = this;
            }

            if (DebugPresentation)
                createDebugPresentation();

            Enabled = true;
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            ctls = XWorld.Instance.GetControllers();

            if (debugPlane != null)
            {
                // Done here because OnInitialize has already created the plane; the values are
                // then pushed once so the first frame already has them.
                createDynShaderParams(debugPlane);
                updateDynShaderParams();
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (debugPlane != null)
            {
                updateDynShaderParams();
            }
        }

        #region Dynamic parameters functions
        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        /// <summary>
        /// Copies the public debug fields into the shader each frame, so changes to them show
        /// without rebuilding the plane.
        /// </summary>
        private void updateDynShaderParams()
        {
            dynParam_SizeX.Set(ref DebugTextureSizeX);
            dynParam_SizeY.Set(ref DebugTextureSizeY);
            dynParam_SpriteUvs.Set(ref DebugSpriteUvs);
        }
        #endregion

        private void createDebugPresentation()
        {
            MapElement mapElement = parent as MapElement;

            debugPlane = XWorld.Instance.CreateObject(typeof(XMaterialPlaneComponent), mapElement) as XMaterialPlaneComponent;
            debugPlane.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
            debugPlane.Material.DiffuseMapName = DebugTextureName;
            debugPlane.Layer = RenderManager.Layers.Debug;

            debugPlane.Initialize();

            mapElement.AddComponent(debugPlane);

            setDebugPlanePosition();
        }

        private void setDebugPlanePosition()
        {
            XActor aParent = parent as XActor;

            if (aParent != null)
            {
                //Adjsut to scale
                float scale = aParent.SceneComponent.SceneNode.Scale.X;
                // Size is divided by the parent's scale because the plane sits in the parent's
                // space. Width 2, DebugLayerScale 0.5 and parent scale 1 give 2 * 0.25 * 2 / 1 =
                // 1.
                float adjScaleX = Width * DebugLayerScale * DebugLayerScale * 2.0f / scale;
                float adjScaleY = Height * DebugLayerScale * DebugLayerScale * 2.0f / scale;

                debugPlane.SceneNode.Scale = new Vector3(adjScaleX, adjScaleY, 1);

                float scaleX = (parent as XActor).SceneComponent.SceneNode.Scale.X;
                float scaleY = (parent as XActor).SceneComponent.SceneNode.Scale.Y;
                // Turns the world offset from the parent into local units: PositionX 10, with the
                // parent at 6 and scale 2, gives (10 - 6) / 2 = 2.
                debugPlane.SceneNode.Position = new Vector3((PositionX - aParent.SceneComponent.SceneNode.Position.X) / scaleX, (PositionY - aParent.SceneComponent.SceneNode.Position.Y) / scaleY, 0.0f);
                OnomatopeiaME o = parent as OnomatopeiaME;
                if (o != null)
                {
                    // For onomatopoeia elements the inverse of the parent's rotation is applied,
                    // cancelling it so the plane does not turn with the element.
                    debugPlane.SceneNode.Rotation = Quaternion.Inverse(o.SceneComponent.SceneNode.Rotation);
                }
            }
        }

        public void Enable(bool isAcive)
        {
            Enabled = isAcive;

            if (physicsBody != null)
            {
                physicsBody.Enabled = isAcive;
            }

            if (debugPlane != null)
            {
                debugPlane.SetVisible(isAcive, true);
            }
            // Disabling also stops OnUpdate, so the debug shader values stay fixed until the
            // component is re-enabled.
            UpdateRequired = isAcive;
        }

        public void EditorDoneExport()
        {
            if (debugPlane != null)
                (parent as XActor).Components.Add(debugPlane);
        }

        /// <summary>
        /// The plane is off the actor's component list between EditorPrepareExport and
        /// EditorDoneExport, which adds it back.
        /// </summary>
        public void EditorPrepareExport()
        {
            if (debugPlane != null)
                (parent as XActor).Components.Remove(debugPlane);
        }

        public void EditorUpdateCollision()
        {
            if (debugPlane != null)
                setDebugPlanePosition();
        }

        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();

            if (geomBody != null)
            {
                geomBody.Dispose();
            }

            if (physicsBody != null)
            {
                physicsBody.Dispose();
            }

            // Clearing the fields after disposal means a second call finds nothing to dispose.
            geomBody = null;
            physicsBody = null;
            sim = null;
        }

        /// <summary>
        /// Check for player proximity with collision geom
        /// </summary>
        /// <returns></returns>
        public bool CheckPlayerProximity()
        {
            bool isCollision = false;

            // Returns true at the first controller whose pawn's collision component reports a hit
            // with this geom, and false if none does or there are no controllers. Each controller
            // is cast to PlayerController and its pawn to PlayerPawn.
            for(int i = 0; i < ctls.Length; i++)
            {
                PlayerController pCtl = ctls[i] as PlayerController;
                PlayerPawn pPawn = pCtl.ControlledPawn as PlayerPawn;

                isCollision = pPawn.CollisionComponent.DoSingleCollide(geomBody);

                if (isCollision) break;
            }

            return isCollision;
        }
    }
}
