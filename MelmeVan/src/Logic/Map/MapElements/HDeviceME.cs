/*
 * Implements a collectible device: a sprite on a plane that the player picks up and that is then
 * delivered to the frog element named by FrogID. It waits until the player pawn comes within
 * ThreesholdDistance, then runs a timed sequence. It first slides off its own spot, then reappears
 * above the frog and slides down onto it, then hands itself to the frog, and finally finishes.
 * changeState runs each state's entry action, and OnUpdate runs the per-frame step for the current
 * state. During the sequence physics is disabled, the player is frozen and the camera follows the
 * device and then the frog; startDone restores all three. The sprite and plane are built in
 * OnInitialize, while texture size and shader parameters wait for OnPreBeginPlay, and every frame
 * pushes the current sprite UVs and texture size to the shader.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Tomahawk.Runtime.Logic;
using XE = Tomahawk.Runtime.Engine;
using RM = Tomahawk.Runtime.Resources.ResourceManager;
using RDR = Tomahawk.Runtime.Rendering;

using Microsoft.Xna.Framework;

using MelmeVan.Logic.AI;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Scripts;
using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.Audio;

namespace MelmeVan.Logic.Map.MapElements
{
    public class HDeviceME : MapElement
    {
        [XmlElement("ThreesholdDistance")]
        public float ThreesholdDistance = 25.0f;

        private string SpriteID = "frog.Gadget";
        /// <summary>
        /// Seconds spent sliding away before the device jumps to the frog.
        /// </summary>
        private float dissapearingTime = 2;
        private float appearingTime = 2;

        /// <summary>
        /// Map units per second in both slides, so each slide covers animationSpeed times its time:
        /// 50 times 2 gives 100 units.
        /// </summary>
        private float animationSpeed = 50;
        /// <summary>
        /// Stays -1 until OnPreBeginPlay reads the plane's texture.
        /// </summary>
        private int textureHeight = -1;
        private int textureWidth = -1;
        /// <summary>
        /// Holds the sprite's texture rectangle as X, Y for one corner and Z, W for the other,
        /// refreshed every update.
        /// </summary>
        Vector4 spriteUvCoords = new Vector4();

        enum HDeviceStates
        {
            WaitingForPlayer,
            DisappearingFromOriginalPosition,
            AppearingOnTargetPosition,
            AdquiredByFrog,
            Done
        };

        [XmlElement("FrogID")]
        public string FrogID;

        Map parentMap;
        PlayerPawn pPawn;
        FrogME frog;
        /// <summary>
        /// Reused scratch vector for the player offset, which avoids creating a new one each frame.
        /// </summary>
        Vector2 _dT;

        XMaterialPlaneComponent planeComponent;
        SpriteCatalog spriteCatalog;
        SpriteAnimator spriteAnimator;
        SpriteDefinition spriteDef;
        bool refreshTextureSize;

        float stateTimeLeft;
        HDeviceStates currentState;


        private RDR.ShaderParameterUpdater.IntShaderParam dynParam_SizeX;
        private RDR.ShaderParameterUpdater.IntShaderParam dynParam_SizeY;
        private RDR.ShaderParameterUpdater.Vector4ShaderParam dynParam_SpriteUvs;

        /// <summary>
        /// Only the entry actions live here. WaitingForPlayer has none, and AdquiredByFrog and Done
        /// also hide the device's scene node.
        /// </summary>
        private void changeState(HDeviceStates newState)
        {
            currentState = newState;
            switch (newState)
            {
                case HDeviceStates.AdquiredByFrog:
                    startAdquiredByFrog();
                    this.SceneComponent.SetVisible(false, true);
                    break;
                case HDeviceStates.AppearingOnTargetPosition:
                    startAppearingInTargetPosition();

                    break;
                case HDeviceStates.DisappearingFromOriginalPosition:
                    startDisappearingFromOriginalPosition();
                    break;
                case HDeviceStates.Done:
                    startDone();
                    this.SceneComponent.SetVisible(false, true);
                    break;

            }
        }
        protected override void OnInitialize()
        {
            base.OnInitialize();

            base.UpdateRequired = true;

            parentMap = (Map)parent;

            initializeSprite();
            createPlaneComponent();

            // This may be null. In that case, reaching the player skips the delivery and goes
            // straight to Done.
            frog = parentMap.GetMapElement(FrogID) as FrogME;

            changeState(HDeviceStates.WaitingForPlayer);

        }

        protected override void OnAfterInitialize()
        {
            base.OnAfterInitialize();


        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            // Texture size, sprite coordinates and shader parameters all need the plane's quad
            // model, so they are set up here rather than in OnInitialize.
            getSizeFromTexture();
            getSpriteStatus();

            createDynShaderParams(this.planeComponent);


        }
        private void initializeSprite()
        {
            // Splits SpriteID into catalog and sprite name: "frog.Gadget" gives catalog "frog" and
            // sprite "Gadget". A value without a dot would leave no second part.
            string[] s = SpriteID.Split('.');
            spriteCatalog = parentMap.GetSpriteCatalog(s[0]);

            spriteDef = spriteCatalog.GetSprite(s[1]);
            AnimSpriteDefinition animSpriteDef = spriteDef as AnimSpriteDefinition;

            // Only animated sprites get an animator; static ones read their coordinates straight
            // from the definition.
            if (animSpriteDef != null)
            {
                spriteAnimator = new SpriteAnimator(animSpriteDef);
                spriteAnimator.Initialize();
            }

            refreshTextureSize = true;
        }

        private void createPlaneComponent()
        {
            planeComponent = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
            planeComponent.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
            planeComponent.Material.DiffuseMapName = spriteCatalog.Texture;
            planeComponent.Layer = getRenderLayerFromLayer();
            planeComponent.ResourcePool = RM.ResourcePool.Game;

            planeComponent.Initialize();

            this.AddComponent(planeComponent);

            // Scales X, Y and Z uniformly by the layer scale, the same factor
            // GetAbsoluteDimensions uses.
            float scale = GetScaleFromLayer(this.Layer);
            planeComponent.SceneNode.Scale = new Vector3(scale, scale, scale);
        }

        private void getSizeFromTexture()
        {
            this.textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            this.textureWidth = planeComponent.QuadModel.DiffuseMapWidth;
            refreshTextureSize = false;
        }


        public override Vector2 GetAbsoluteDimensions()
        {

            // The UV span times the texture size gives the sprite in pixels. For example, X 0.25
            // and Z 0.5 on a 256-wide texture gives 64. The result is then scaled by the layer
            // scale and MapSize, and stays zero until the UVs are first read in OnPreBeginPlay.
            Vector2 size = new Vector2((spriteUvCoords.Z - spriteUvCoords.X) * textureWidth,
                                                  (spriteUvCoords.W - spriteUvCoords.Y) * textureHeight);

            return (GetScaleFromLayer(Layer) * MapSize) * size;
        }

        private void getSpriteStatus()
        {
            if (spriteAnimator != null)
                spriteAnimator.GetSpriteCoords(out this.spriteUvCoords.X, out this.spriteUvCoords.Y, out this.spriteUvCoords.Z, out this.spriteUvCoords.W);
            else
                spriteDef.GetSpriteCoords(-1, out this.spriteUvCoords.X, out this.spriteUvCoords.Y, out this.spriteUvCoords.Z, out this.spriteUvCoords.W);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (spriteAnimator != null)
            {
                spriteAnimator.Update(elapsedTime);
            }

            // In the editor only the animation and shader continue; the pickup logic never runs.
            if (IsEditorMode)
                return;

            switch (currentState)
            {
                case HDeviceStates.WaitingForPlayer:

                    updateWaitingForPlayer(elapsedTime);

                    break;
                case HDeviceStates.DisappearingFromOriginalPosition:
                    updateDisappearingFromOriginalPosition(elapsedTime);
                    break;
                case HDeviceStates.AppearingOnTargetPosition:
                    udpateAppearingOnTargetPosition(elapsedTime);
                    break;
                case HDeviceStates.AdquiredByFrog:
                    // Stays acquired until the frog leaves its device-appearance state, then
                    // finishes.
                    if (frog.CurrentState != FrogME.FrogStates.NonBlockingDeviceAppearance)
                    {
                        changeState(HDeviceStates.Done);
                    }
                    break;

            }


            // getSizeFromTexture already cleared this flag in OnPreBeginPlay, so this only runs if
            // something sets it again.
            if (refreshTextureSize)
            {
                getSizeFromTexture();
            }


            getSpriteStatus();

            updateDynShaderParams();
        }


        private void updateWaitingForPlayer(float elapsedTime)
        {
            if (pPawn == null)
            {
                // Takes the pawn of the first controller once and keeps it;
                // startDisappearingFromOriginalPosition and startDone also use it.
                pPawn = XWorld.Instance.GetControllers()[0].ControlledPawn as PlayerPawn;
            }

            // A dead player never triggers the pickup.
            if (!((PlayerController)pPawn.Controller).IsAlive)
                return;

            _dT.X = pPawn.MapPosition.x - MapPosition.x;
            _dT.Y = pPawn.MapPosition.y - MapPosition.y;

            float distance = System.Math.Abs(_dT.Length());

            if (distance < ThreesholdDistance)
            {
                if (frog != null)
                {
                    AudioManager audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");
                    // A frozen player does not trigger it either, so the device keeps waiting and
                    // is tested again next frame.
                    if (!((PlayerController)pPawn.Controller).Frozen)
                    {
                        changeState(HDeviceStates.DisappearingFromOriginalPosition);
                        audioManager.PlaySound(SoundDefinition.DeviceTaken);
                    }
                }
                else
                    changeState(HDeviceStates.Done);

            }

        }


        private void updateDisappearingFromOriginalPosition(float elapsedTime)
        {
            // Slides the device in the positive y direction at animationSpeed until stateTimeLeft
            // runs out.
            MapPosition.y += elapsedTime * animationSpeed;
            ApplyMapPositioning();
            stateTimeLeft -= elapsedTime;

            if (stateTimeLeft <= 0.0f)
            {
                this.SceneComponent.SetVisible(false, true);
                // Hidden first, so the jump to the frog in the next state's entry action is not
                // seen.
                changeState(HDeviceStates.AppearingOnTargetPosition);

            }

        }
        private void udpateAppearingOnTargetPosition(float elapsedTime)
        {

            // Shown again on the first frame after the jump.
            if (!this.SceneComponent.SceneNode.Visible)
                this.SceneComponent.SetVisible(true, true);

            // Starts animationSpeed times appearingTime above the frog, 100 units with the
            // defaults, and moves down 50 per second, so after 2 seconds it is back at the frog's
            // y.
            MapPosition.y -= elapsedTime * animationSpeed;

            ApplyMapPositioning();
            stateTimeLeft -= elapsedTime;

            if (stateTimeLeft <= 0.0f)
            {
                changeState(HDeviceStates.AdquiredByFrog);
            }

        }
        private void startDisappearingFromOriginalPosition()
        {
            // Physics is disabled and the player frozen for the whole sequence; only startDone
            // re-enables them.
            XE.Instance.Physics2DManager.Simulator.Enabled = false;
            ((PlayerController)pPawn.Controller).Frozen = true;

            parentMap.MapCameraManager.SetFollowTo(this);
            stateTimeLeft = dissapearingTime;
        }
        private void startAppearingInTargetPosition()
        {
            this.MapPosition.x = frog.MapPosition.x;
            this.MapPosition.y = frog.MapPosition.y + (this.animationSpeed * appearingTime);

            ApplyMapPositioning();

            parentMap.MapCameraManager.SetFollowTo(frog);
            stateTimeLeft = appearingTime;

        }
        private void startAdquiredByFrog()
        {
            frog.SetDeviceAdquired();
        }
        /// <summary>
        /// Also reached directly when no frog was found; pPawn is already set by then because the
        /// proximity check assigned it.
        /// </summary>
        private void startDone()
        {
            XE.Instance.Physics2DManager.Simulator.Enabled = true;
            ((PlayerController)pPawn.Controller).Frozen = false;

            parentMap.MapCameraManager.SetFocusOnPlayerMode();
        }


        public override void SetActive(bool isActive)
        {
            if (isActive)
            {
                // Once Done, the device cannot be reactivated, so a collected device stays hidden;
                // deactivation always goes through.
                if (currentState != HDeviceStates.Done)
                {
                    base.SetActive(isActive);
                }
            }
            else
                base.SetActive(isActive);

        }

        public override void EditorPrepareToExport()
        {
            base.EditorPrepareToExport();
            // The plane is generated from SpriteID at initialization, so it is taken out of
            // Components for export; EditorDoneExport must put it back.
            this.Components.Remove(planeComponent);
        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();
            this.Components.Add(planeComponent);

        }

        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            // These names are shared with the shader; updateDynShaderParams writes them every
            // frame.
            dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        private void updateDynShaderParams()
        {

            dynParam_SizeX.Set(ref textureWidth);
            dynParam_SizeY.Set(ref textureHeight);
            dynParam_SpriteUvs.Set(ref spriteUvCoords);
        }
    }
}
