/*
 * A map element that ends a level. During play, each update measures the distance from the player
 * pawn to this element. When it falls below ThreesholdDistance, the element detaches the map
 * camera, starts the pawn's automatic movement in EndMovementDirection and counts down
 * FinishingTime. At zero it loads NextLevel at Anchor; if NextLevel is empty it reloads the
 * current map when the direction is Die, and otherwise returns to the main menu. In editor mode it
 * shows a HUD marker plane textured with the editor catalog's EndPoint sprite. The marker's size
 * and UV shader parameters are created in OnPreBeginPlay and pushed on every update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using MelmeVan.Logic.Map.MapElements;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Sprite;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Rendering;
using static Tomahawk.Runtime.Resources.ResourceManager;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;

namespace MelmeVan.Logic.Map.MapElements
{
    /// <summary>
    /// The public fields carry XmlElement names so XML serialization can read and write them; their
    /// initializers apply when a value is absent.
    /// </summary>
    [XMLArchetype("MelmeVan.Content\\ArchetypesDefinitions\\Map\\MapElement\\EndPointME.xml")]
    public class EndPointME : MapElement
    {
        /// <summary>
        /// Seconds between the trigger and the level end; triggerEndGameSequence copies it into
        /// finishingTimeLeft, and OnUpdate counts that copy down.
        /// </summary>
        [XmlElement("FinishingTime")]
        public float FinishingTime = 3.0f;

        /// <summary>
        /// Compared against the straight-line distance between this element's and the player pawn's
        /// MapPosition x and y.
        /// </summary>
        [XmlElement("ThreesholdDistance")]
        public float ThreesholdDistance = 80.0f;

        /// <summary>
        /// Map loaded when the countdown ends; a null or empty value selects the reload-or-menu
        /// branch in doEndLevel.
        /// </summary>
        [XmlElement("NextLevel")]
        public string NextLevel = @"MelmeVan.Content\Archetypes\Maps\map1.map";

        /// <summary>
        /// Passed to StartAutoMovement on trigger. doEndLevel also reads it: Die with no NextLevel
        /// reloads the current map instead of going to the menu.
        /// </summary>
        [XmlElement("EndMovementDirection")]
        public PlayerPawn.AutoMovementDirections EndMovementDirection;

        /// <summary>
        /// Forwarded unchanged to both LoadMap and ReloadMap.
        /// </summary>
        [XmlElement("Anchor")]
        public int Anchor;

        // DEBUG
        private Vector4 spriteUvCoords = new Vector4();
        private int DEBUG_TEXTURE_SIZE = 128;
        private MelmeVanManager gameManager;
        private AudioManager audioManager;
        /// <summary>
        /// Set once by triggerEndGameSequence and never cleared here, so proximity checks stop
        /// after the first trigger.
        /// </summary>
        private bool isTriggered = false;
        private float finishingTimeLeft = 0.0f;
        /// <summary>
        /// First world controller, taken in OnInitialize; both the proximity check and the trigger
        /// read its controlled pawn.
        /// </summary>
        private PlayerController pCtrl = null;
        private Vector2 _dT = Vector2.Zero;
        /// <summary>
        /// Marker plane that exists only in editor mode; it stays null during play, which is why
        /// callers test it before use.
        /// </summary>
        private XMaterialPlaneComponent debugPlane;
        private IntShaderParam dynParam_SizeX;
        private IntShaderParam dynParam_SizeY;
        private Vector4ShaderParam dynParam_SpriteUvs;


        #region Life Cycle

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Turns on OnUpdate; it is turned off again once doEndLevel has run.
            UpdateRequired = true;
            Layer = MapLayers.Platform;
            gameManager = Tomahawk.Runtime.Logic.XWorld.Instance.GetObject("MelmeVanManager") as MelmeVanManager;
            audioManager = Tomahawk.Runtime.Logic.XWorld.Instance.GetObject("AudioManager") as AudioManager;
            // Must follow the Layer assignment, because setDebugPlanePosition scales the plane
            // from GetScaleFromLayer(Layer).
            createDebugPresentation();
            pCtrl = Tomahawk.Runtime.Logic.XWorld.Instance.GetControllers()[0] as PlayerController;
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();
            // Shader parameters are added here, after creation. updateDynShaderParams assumes they
            // exist whenever debugPlane is non-null.
            if (debugPlane != null)
            {
                // dyn shader params
                createDynShaderParams(debugPlane);
            }
        }

        #endregion

        #region Class specific generic
        
        public override Vector2 GetAbsoluteDimensions()
        {
            // Fixed 1 by 1 size, whatever the sprite.
            return new Vector2(1.0f, 1.0f);
        }

        private void createDebugPresentation()
        {
            if (IsEditorMode)
            {
                // create plane
                SpriteCatalog sc = (parent as Map).GetSpriteCatalog("Editor");
                // Index -1 is passed; the four out values fill spriteUvCoords in order and are
                // later sent as the SpriteUvs shader parameter.
                sc.GetSprite("EndPoint").GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
                // Material, resource pool and layer are set before Initialize; then the plane is
                // added as a component of this element.
                debugPlane = Tomahawk.Runtime.Logic.XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "") as XMaterialPlaneComponent;
                debugPlane.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
                debugPlane.Material.DiffuseMapName = sc.Texture;
                debugPlane.ResourcePool = ResourcePool.Pendant;
                debugPlane.Layer = RenderManager.Layers.Hud;
                debugPlane.Initialize();
                AddComponent(debugPlane);

                setDebugPlanePosition();

            }

        }

        public override void SetActive(bool isAcive)
        {
            base.SetActive(isAcive);

            if (debugPlane != null)
                debugPlane.SetVisible(isAcive, true);
        }


        public override void EditorPrepareToExport()
        {
            base.EditorPrepareToExport();
            if (debugPlane != null)
                Components.Remove(debugPlane);
        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();
            if (debugPlane != null)
                Components.Add(debugPlane);
        }

        private void setDebugPlanePosition()
        {
            // get scale
            DEBUG_TEXTURE_SIZE = 128;
            float scale = GetScaleFromLayer(Layer);
            // X and Y are four times the layer scale and Z is the layer scale itself; for example,
            // a layer scale of 0.5 gives (2, 2, 0.5).
            debugPlane.SceneNode.Scale = new Vector3(scale*4, scale*4, scale);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // An inactive end point neither detects the player nor counts down, but the marker's
            // shader parameters are still refreshed below.
            if (Active)
            {
                if (!isTriggered) // checkpoint triggered?
                {
                    if (!IsEditorMode)//if playing:
                        checkPlayerProximity(elapsedTime);
                }
                else
                {
                    // With FinishingTime 3 and a 0.016 s step, the level ends after about 188
                    // updates. The end point then stops updating, so the level ends only once.
                    finishingTimeLeft -= elapsedTime;
                    if (finishingTimeLeft <= 0)
                    {
                        finishingTimeLeft = 0;
                        // do return
                        doEndLevel();
                        UpdateRequired = false;
                    }

                }
            }
            if (debugPlane != null)
            {
                updateDynShaderParams();
            }
        }

        private void doEndLevel()
        {
            // end level and go on with next or menu            
          

            if ((NextLevel != null) && (NextLevel != ""))
            {
                gameManager.LoadMap(NextLevel, Anchor);
            }
            else
            {
                // no next level... did we die?
                if (EndMovementDirection == PlayerPawn.AutoMovementDirections.Die)
                {
                    // do die
                    gameManager.ReloadMap(Anchor);
                }
                else
                {
                    gameManager.ChangeGameState(MelmeVanManager.ExampleGameStates.MainMenu);
                }
            }

        }

        private void checkPlayerProximity(float elapsedTime)
        {
            // While the controller reports the player dead, the end point cannot trigger.
            if (pCtrl.IsAlive)
            {
                PlayerPawn ply = pCtrl.ControlledPawn as PlayerPawn;
                _dT.X = MapPosition.x - ply.MapPosition.x;
                _dT.Y = MapPosition.y - ply.MapPosition.y;

                // Length is never negative, so Abs leaves it unchanged. For example, an offset of
                // (60, 60) gives about 84.9, which does not trigger with the default 80.
                float distance = System.Math.Abs(_dT.Length());

                if ((distance) < ThreesholdDistance)
                {
                    triggerEndGameSequence();
                }
            }
        }

        private void triggerEndGameSequence()
        {
            // activate trigger
            // start count for finishingTime--> then back to map 
            finishingTimeLeft = FinishingTime;
            isTriggered = true;

            // disconnect the camera from pengu
            Map thisMap = parent as Map;
            // Null detaches the map camera from what it was following, before the pawn starts
            // moving on its own.
            thisMap.MapCameraManager.SetFollowTo(null);

            // get controller and call to autoMove method            
            (pCtrl.ControlledPawn as PlayerPawn).StartAutoMovement(EndMovementDirection);

        }

        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            // Registers per-quad shader parameters by name; this must run on a plane before
            // updateDynShaderParams is called for it.
            dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        private void updateDynShaderParams()
        {
            // Both texture dimensions get the same 128 value; Set takes refs, so the fields
            // themselves are passed.
            dynParam_SizeX.Set(ref DEBUG_TEXTURE_SIZE);
            dynParam_SizeY.Set(ref DEBUG_TEXTURE_SIZE);
            dynParam_SpriteUvs.Set(ref spriteUvCoords);
        }

        #endregion
    }
}
