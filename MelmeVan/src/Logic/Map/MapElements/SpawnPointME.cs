/*
 * Places a spawn point on the map that runs a timed start sequence. TriggerStartGameSequence sets
 * the player pawn moving in StartMovementDirection and unhooks the map camera. OnUpdate then
 * counts elapsed time, stops the pawn once StartingTime is passed, and may refocus the camera. In
 * editor mode the point is drawn as a sprite plane: it is built in OnInitialize, its shader
 * parameters are created in OnPreBeginPlay, and they are pushed again on every update.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Sprite;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;
using MelmeVan.Logic.Pawns;

namespace MelmeVan.Logic.Map.MapElements
{
    public class SpawnPointME : MapElement
    {
        /// <summary>  
        /// Delay seconds
        /// </summary>
        [XmlElement("StartingTime")]
        public float StartingTime = 3;

        /// <summary>  
        /// Starting movement direction
        /// </summary>
        [XmlElement("StartMovementDirection")]
        public PlayerPawn.AutoMovementDirections StartMovementDirection;

        /// <summary>
        /// Anchor, player can be attached to this waypoint
        /// </summary>
        [XmlElement("Anchor")]
        public int Anchor = 0;

        /// <summary>
        /// Set by TriggerStartGameSequence and cleared once the delay has run out.
        /// </summary>
        private bool isTriggered = false;
        /// <summary>
        /// Seconds since the last trigger; it is compared against StartingTime.
        /// </summary>
        private float timer = 0.0f;

        // debug presentation
        private XMaterialPlaneComponent debugPlane;
        /// <summary>
        /// Receives the four values that GetSpriteCoords writes for the editor's "SpawnPoint"
        /// sprite; they are sent to the shader as SpriteUvs.
        /// </summary>
        private Vector4 spriteUvCoords = new Vector4();
        int DEBUG_TEXTURE_SIZE = 128;

        // dynamic shader params for lower quality
        private IntShaderParam dynParam_SizeX;
        /// <summary>
        /// These parameters are assigned only in createDynShaderParams, so OnPreBeginPlay must run
        /// before the first OnUpdate whenever debugPlane exists.
        /// </summary>
        private IntShaderParam dynParam_SizeY;
        private Vector4ShaderParam dynParam_SpriteUvs;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Layer = MapLayers.Platform;

            UpdateRequired = true;

            createDebugPresentation();

        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            if (debugPlane != null)
            {
                createDynShaderParams(debugPlane);
            }
        }

        public override Vector2 GetAbsoluteDimensions()
        {
            return new Vector2(1, 1);
        }

        /// <summary>
        /// The sequence logic runs only outside the editor, but the debug shader parameters are
        /// refreshed in either mode.
        /// </summary>
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (!IsEditorMode)
            {
                if (isTriggered)
                {
                    timer += elapsedTime;
                    
                    // With the default StartingTime of 3 and 1-second frames, the timer reaches 3
                    // after three updates, which is not greater than 3; the block runs on the
                    // fourth update.
                    if(timer>StartingTime)
                    {
                        // Controller 0 is taken as the player, and its pawn must be a PlayerPawn.
                        PlayerController c = XWorld.Instance.GetControllers()[0] as PlayerController;
                        (c.ControlledPawn as PlayerPawn).StartAutoMovement(PlayerPawn.AutoMovementDirections.None);

                        Map curMap = parent as Map;
                        curMap.AdjustKikarazu();
                        // The camera is switched to player focus only when the map does not use
                        // its initial camera position and Anchor is 0.
                        if (!curMap.UseInitialCameraPosition)
                        {
                            // camera starts in e same mode as level designers wants (by default camera starts in no follow mode)
                            if (Anchor == 0)
                            {
                                // default
                                curMap.MapCameraManager.SetFocusOnPlayerMode();
                            }
                        }

                        // Clearing the flag makes this block run once per trigger; each trigger
                        // restarts the timer.
                        isTriggered = false;
                    }
                }
            }

            if (debugPlane != null)
            {
                updateDynShaderParams();
            }
        }

        /// <summary>
        /// Calling this again while the sequence is pending restarts the delay from zero.
        /// </summary>
        public void TriggerStartGameSequence()
        {
            isTriggered = true;
            timer = 0.0f;

            Map curMap = parent as Map;
            curMap.MapCameraManager.SetFollowTo(null);   // make map camera won't following objects

            PlayerController c = XWorld.Instance.GetControllers()[0] as PlayerController;
            (c.ControlledPawn as PlayerPawn).StartAutoMovement(StartMovementDirection);
        }

        /// <summary>
        /// The plane exists only in editor mode, and the parent must be a Map that has an "Editor"
        /// sprite catalog.
        /// </summary>
        private void createDebugPresentation()
        {
            if (IsEditorMode)
            {
                Map curMap = parent as Map;
                SpriteCatalog sCat = curMap.GetSpriteCatalog("Editor");
                sCat.GetSprite("SpawnPoint").GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);

                // The plane is initialized before it is added as a component, and it draws on the
                // HUD contents layer.
                debugPlane = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
                debugPlane.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
                debugPlane.Material.DiffuseMapName = sCat.Texture;
                debugPlane.ResourcePool = Tomahawk.Runtime.Resources.ResourceManager.ResourcePool.Scene;
                debugPlane.Layer = Tomahawk.Runtime.Rendering.RenderManager.Layers.HUDContents;
                debugPlane.Initialize();
                AddComponent(debugPlane);

                setDebugPlanePosition();
            }
        }

        /// <summary>
        /// The layer scale is applied as four times that value on X and Y, with plain scale on Z.
        /// </summary>
        private void setDebugPlanePosition()
        {
            DEBUG_TEXTURE_SIZE = 128;
            float scale = GetScaleFromLayer(Layer);
            debugPlane.SceneNode.Scale = new Vector3(scale * 4, scale * 4, scale);
        }

        /// <summary>
        /// Keeps the debug plane's visibility in step with the element's active state.
        /// </summary>
        public override void SetActive(bool isAcive)
        {
            base.SetActive(isAcive);

            if (debugPlane != null)
            {
                debugPlane.SetVisible(isAcive, true);
            }
        }

        /// <summary>
        /// The debug plane is left out of the component list during export; EditorDoneExport puts
        /// it back, so the two calls must be paired.
        /// </summary>
        public override void EditorPrepareToExport()
        {
            base.EditorPrepareToExport();

            if (debugPlane != null)
            {
                this.Components.Remove(debugPlane);
            }
        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();

            if (debugPlane != null)
            {
                this.Components.Add(debugPlane);
            }
        }

        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        /// <summary>
        /// Both texture sizes are fed from the same 128 value.
        /// </summary>
        private void updateDynShaderParams()
        {
            dynParam_SizeX.Set(ref DEBUG_TEXTURE_SIZE);
            dynParam_SizeY.Set(ref DEBUG_TEXTURE_SIZE);
            dynParam_SpriteUvs.Set(ref spriteUvCoords);
        }
    }
}
