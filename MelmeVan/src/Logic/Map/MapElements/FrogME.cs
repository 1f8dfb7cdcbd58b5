/*
 * Drives a frog map element that blocks the player until a device is handed over, then lets it
 * pass and hides. While blocking, each update measures the distance to the first controller's
 * player pawn. Within SmallThreesholdDistance the frog plays its tongue animation and pushes the
 * player back; within LargeThreesholdDistance a pre-dialog script, if configured, plays instead.
 * SetDeviceAdquired switches to the non-blocking path: device animation, waiting, an optional
 * post-dialog script on contact, a hiding animation and finally Done, which hides the scene
 * component. changeState runs each state's entry actions, OnUpdate polls the waiting and script
 * states, and spriteAnimator_AnimationFinished advances the states that end with an animation.
 */
using System;
using System.Collections.Generic;
using Tomahawk.Serialization;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Sprite;
using static Tomahawk.Runtime.Resources.ResourceManager;
using static Tomahawk.Runtime.Engine;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Rendering;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;
using MelmeVan.Logic.Scripts;
using MelmeVan.Logic.Audio;


namespace MelmeVan.Logic.Map.MapElements
{
	public class FrogME : MapElement
	{
        /// <summary>
        /// Blocking states keep the player out; NonBlocking states follow SetDeviceAdquired. No
        /// update or animation handler leaves Done, and SetActive will not reactivate the base
        /// element once it is reached.
        /// </summary>
        public enum FrogStates
        {
            BlockingWaiting = 0,
            BlockingPreScript = 1,
            BlockingTongueSlap = 2,
            NonBlockingDeviceAppearance = 3,
            NonBlockingWaiting = 4,
            NonBlockingPostScript = 5,
            NonBlockingHiding = 6,
            Done = 7
        }

        /// <summary>
        /// Catalog name and sprite name joined by a dot; initializeSprite splits on the dot and
        /// uses the first two parts.
        /// </summary>
        String SpriteID = "frog.Frog";
        
        /// <summary>
        /// Slap tuning: the tongue covers TongueLenght in TongueTime, giving 30 / 0.6 = 50 map
        /// units per second with the defaults, and the player is pushed to frog x minus
        /// SlapDistance within what remains of SlapTime.
        /// </summary>
        Single SlapDistance = 50.0f;
        Single SlapTime = 0.6f;

        Single TongueLenght = 30.0f;
        Single TongueTime = 0.6f;

        /// <summary>
        /// Player-to-frog distances in map units. Below the small one a blocking frog slaps and a
        /// non-blocking one reacts to contact; below the large one a blocking frog plays its
        /// pre-dialog script.
        /// </summary>
        public Single LargeThreesholdDistance = 60.0f;
        public Single SmallThreesholdDistance = 25.0f;

        /// <summary>
        /// Script names looked up on the parent map in OnInitialize; an empty or null name leaves
        /// the matching script null, which skips that dialog.
        /// </summary>
        public String PreDialogScript = "";
        public String PostDialogScript = "";

        Map parentMap;
        PlayerPawn pPawn;
        /// <summary>
        /// Scratch vector for the player-to-frog offset, reused on each update.
        /// </summary>
        Vector2 _dT;

        /// <summary>
        /// Diffuse texture size in pixels, -1 until getSizeFromTexture reads it from the plane's
        /// quad model.
        /// </summary>
        int textureHeight = -1, textureWidth = -1;
        /// <summary>
        /// Current sprite rectangle in texture UV space, refreshed every frame by getSpriteStatus;
        /// GetAbsoluteDimensions treats Z - X and W - Y as its width and height spans.
        /// </summary>
        Vector4 spriteUvCoords = new Vector4();
        XMaterialPlaneComponent planeComponent;
        SpriteCatalog spriteCatalog;
        SpriteAnimator spriteAnimator;
        SpriteDefinition spriteDef;
        /// <summary>
        /// Set when a sprite is loaded so that OnUpdate re-reads the texture size.
        /// </summary>
        bool refreshTextureSize;

        IntShaderParam dynParam_SizeX;
        IntShaderParam dynParam_SizeY;
        Vector4ShaderParam dynParam_SpriteUvs;

        Script preScript;
        Script postScript;
        AudioManager audioManager;

        FrogStates currentState;
        public FrogStates CurrentState
        {
            get { return currentState; }
        }

        /// <summary>
        /// Stores the new state before running its entry actions, so anything they trigger already
        /// sees the new state. BlockingWaiting has no entry action.
        /// </summary>
        private void changeState (FrogStates newState)
        {
            currentState = newState;

            switch(newState)
            {
                case FrogStates.BlockingWaiting:
                {
                    break;
                }
                case FrogStates.BlockingPreScript:
                {
                    startBlockingPreScript();
                    break;
                }
                case FrogStates.BlockingTongueSlap:
                {
                    // Relies on pPawn already being cached, which holds because
                    // updateBlockingWaitingState is the only caller that enters this state.
                    spriteAnimator.SetCurrentAnimation("TongueL");
                    audioManager.PlaySound(SoundDefinition.Slap);
                    startPlayerSlapState();
                    break;
                }
                case FrogStates.NonBlockingDeviceAppearance:
                {
                    audioManager.PlaySound(SoundDefinition.DeviceShow);
                    spriteAnimator.SetCurrentAnimation("StandEffectL");
                    break;
                }
                case FrogStates.NonBlockingHiding:
                {
                    spriteAnimator.SetCurrentAnimation("DigGadgetL");
                    audioManager.PlaySound(SoundDefinition.FrogSand);
                    break;
                }
                case FrogStates.NonBlockingPostScript:
                {
                    startNonBlockPostScript();
                    break;
                }
                case FrogStates.NonBlockingWaiting:
                {
                    spriteAnimator.SetCurrentAnimation("StandGadgetL");
                    break;
                }
                case FrogStates.Done:
                {
                    SceneComponent.SetVisible(false, true);
                    break;
                }
            }
        }

		#region XContanier methods

		/// <summary>
		/// parentMap must be set before initializeSprite, which looks up the sprite catalog on it,
		/// and the sprite before createPlaneComponent, which takes the catalog's texture. Entering
		/// BlockingWaiting before audioManager is fetched works because that state's entry plays no
		/// sound.
		/// </summary>
		protected override void OnInitialize()
		{
			base.OnInitialize();
			UpdateRequired = true;
            parentMap = (Map)parent;

            if (PreDialogScript != "" && PreDialogScript != null)
            {
                preScript = parentMap.GetScript(PreDialogScript);
            }

            if (PostDialogScript != "" && PostDialogScript != null)
            {
                postScript = parentMap.GetScript(PostDialogScript);
            }

            initializeSprite();
            createPlaneComponent();
            changeState(FrogStates.BlockingWaiting);
            audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");
		}
        
        /// <summary>
        /// Runs once the plane exists. It reads the texture size and the first sprite frame, then
        /// registers the shader parameters that updateDynShaderParams writes on every OnUpdate.
        /// </summary>
        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            getSizeFromTexture();
            getSpriteStatus();
            createDynShaderParams(planeComponent);
        }

        /// <summary>
        /// Only an animated definition gets a SpriteAnimator and an AnimationFinished handler.
        /// changeState and OnUpdate use spriteAnimator without a null check, so the frog sprite has
        /// to be animated.
        /// </summary>
        private void initializeSprite()
        {
            string[] spriteDefStrings;
            spriteDefStrings = SpriteID.Split('.');

            spriteCatalog = parentMap.GetSpriteCatalog(spriteDefStrings[0]);

            spriteDef = spriteCatalog.GetSprite(spriteDefStrings[1]);

            if (spriteDef as AnimSpriteDefinition != null)
            {
                spriteAnimator = new SpriteAnimator((AnimSpriteDefinition)spriteDef);
                spriteAnimator.Initialize();
                spriteAnimator.AnimationFinished += new EngineNotification(spriteAnimator_AnimationFinished);
            }

            refreshTextureSize = true;
        }

        /// <summary>
        /// Builds the quad that draws the sprite. It uses the catalog's texture, the render layer
        /// derived from the element's layer, and a uniform scale taken from that layer.
        /// </summary>
        private void createPlaneComponent()
        {
            planeComponent = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
            
            planeComponent.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
            planeComponent.Material.DiffuseMapName = spriteCatalog.Texture;
            planeComponent.ResourcePool = ResourcePool.Game;
            planeComponent.Layer = getRenderLayerFromLayer();

            planeComponent.Initialize();

            AddComponent(planeComponent);

            // Set scale factor
            Single sc = GetScaleFromLayer(Layer);
            planeComponent.SceneNode.Scale = new Vector3(sc);
        }

        /// <summary>
        /// Sprite size in pixels is the UV span times the texture size, then scaled by layer and
        /// map size. For example, a U span of 0.25 on a 512-pixel-wide texture gives 128 pixels of
        /// width before scaling.
        /// </summary>
        public override Vector2 GetAbsoluteDimensions()
        {
            Vector2 spriteSize = new Vector2((spriteUvCoords.Z - spriteUvCoords.X) * textureWidth, (spriteUvCoords.W - spriteUvCoords.Y) * textureHeight);
            return GetScaleFromLayer(Layer) * MapSize * spriteSize;
        }

        private void getSizeFromTexture()
        {
            textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            textureWidth = planeComponent.QuadModel.DiffuseMapWidth;
            refreshTextureSize = false;
        }

        /// <summary>
        /// With an animator these are the current frame's coordinates; otherwise the static
        /// definition is queried with index -1.
        /// </summary>
        private void getSpriteStatus()
        {
            if (spriteAnimator != null)
            {
                spriteAnimator.GetSpriteCoords(out spriteUvCoords.X, out spriteUvCoords.Y,
                    out spriteUvCoords.Z, out spriteUvCoords.W);
            }
            else
            {
                spriteDef.GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y,
                    out spriteUvCoords.Z, out spriteUvCoords.W);
            }
        }

        /// <summary>
        /// In editor mode the frog neither animates nor reacts. Each game frame it advances the
        /// animation, polls the current state, then refreshes the UVs and pushes them to the
        /// shader. States without a case here wait for an animation end or an outside call.
        /// </summary>
        protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

            if (IsEditorMode == true)
            {
                return;
            }

            // Advancing the animation can fire AnimationFinished and change currentState before
            // the switch below reads it.
            spriteAnimator.Update(elapsedTime);

            switch(currentState)
            {
                case FrogStates.BlockingWaiting:
                {
                    updateBlockingWaitingState(elapsedTime);
                    break;
                }
                case FrogStates.NonBlockingWaiting:
                {
                    updateNonBlockingWaitingState(elapsedTime);
                    break;
                }
                case FrogStates.NonBlockingPostScript:
                {
                    updateNonBlockingPostScript(elapsedTime);
                    break;
                }
                case FrogStates.BlockingPreScript:
                {
                    udpateBlockingPreScript(elapsedTime);
                    break;
                }
            }

            if (refreshTextureSize == true)
            {
                getSizeFromTexture();
            }

            getSpriteStatus();
            updateDynShaderParams();
        }

        /// <summary>
        /// Returns to BlockingWaiting once the pre-dialog script stops. If the player is still
        /// within LargeThreesholdDistance, the next update starts the script again.
        /// </summary>
        private void udpateBlockingPreScript(float elapsedTime)
        {
            if (preScript.IsPlaying == false)
            {
                changeState(FrogStates.BlockingWaiting);
            }
        }

        /// <summary>
        /// When the post-dialog script stops, the frog starts its hiding animation.
        /// </summary>
        private void updateNonBlockingPostScript(float elapsedTime)
        {
            if (postScript.IsPlaying == false)
            {
                changeState(FrogStates.NonBlockingHiding);
            }
        }

        /// <summary>
        /// The player pawn is cached from the first controller on first use, and nothing happens
        /// while its controller reports not alive. The slap check comes first: at 20 units the frog
        /// slaps even if a pre-script exists, at 40 units with a pre-script it starts dialog, and
        /// at 70 units it keeps waiting.
        /// </summary>
        private void updateBlockingWaitingState(float elapsedTime)
        {
            if (pPawn == null)
            {
                pPawn = XWorld.Instance.GetControllers()[0].ControlledPawn as PlayerPawn;
            }

            if (((PlayerController)pPawn.Controller).IsAlive == false)
            {
                return;
            }

            _dT.X = pPawn.MapPosition.x - MapPosition.x;
            _dT.Y = pPawn.MapPosition.y - MapPosition.y;
            Single currentDist = Math.Abs(_dT.Length());

            if (currentDist < SmallThreesholdDistance)
            {
                changeState(FrogStates.BlockingTongueSlap);
            }
            else if (currentDist < LargeThreesholdDistance && preScript != null)
            {
                changeState(FrogStates.BlockingPreScript);
            }
        }

        /// <summary>
        /// Same distance test as the blocking state but with only the small threshold. Touching the
        /// frog plays the post script if there is one, otherwise it goes straight to hiding.
        /// </summary>
        private void updateNonBlockingWaitingState(float elapsedTime)
        {
            if (pPawn == null)
            {
                pPawn = XWorld.Instance.GetControllers()[0].ControlledPawn as PlayerPawn;
            }

            if (((PlayerController)pPawn.Controller).IsAlive == false)
            {
                return;
            }

            _dT.X = pPawn.MapPosition.x - MapPosition.x;
            _dT.Y = pPawn.MapPosition.y - MapPosition.y;
            Single currentDist = Math.Abs(_dT.Length());

            if (currentDist < SmallThreesholdDistance)
            {
                if (postScript != null)
                {
                    changeState(FrogStates.NonBlockingPostScript);
                }
                else
                {
                    changeState(FrogStates.NonBlockingHiding);
                }
            }
        }

        /// <summary>
        /// Advances the states that end with an animation: a slap returns to blocking, the device
        /// appearance moves to waiting, and hiding ends in Done. Animation ends in any other state
        /// are ignored.
        /// </summary>
        private void spriteAnimator_AnimationFinished()
        {
            switch(currentState)
            {
                case FrogStates.BlockingTongueSlap:
                {
                    changeState(FrogStates.BlockingWaiting);
                    break;
                }
                case FrogStates.NonBlockingDeviceAppearance:
                {
                    changeState(FrogStates.NonBlockingWaiting);
                    break;
                }
                case FrogStates.NonBlockingHiding:
                {
                    changeState(FrogStates.Done);
                    break;
                }
            }
        }

        /// <summary>
        /// Example with the defaults, frog at x 100 and player at x 80: dx = 20, tongueTravelTime =
        /// 0.4, posX = 50 - 20 = 30, factor = 0.6, pushTime = (0.6 - 0.4) * 0.6 = 0.12. The target
        /// x is 80 - 30 = 50, and algebraically it is always frog x minus SlapDistance. y is left
        /// unchanged because posY is 0.
        /// </summary>
        private void startPlayerSlapState()
        {
            if (((PlayerController)pPawn.Controller).IsAlive == false)
            {
                return;
            }

            Single slapDistanceX = (MapPosition.x - pPawn.MapPosition.x);
            Single tongueTravelTime = slapDistanceX / (TongueLenght / TongueTime);
            Single posX = SlapDistance - (MapPosition.x - pPawn.MapPosition.x);
            Single posY = 0.0f;
            Single factor = posX / SlapDistance;
            // Remaining slap time scales with how far the player must travel. With the defaults,
            // tongueTravelTime = dx / 50.
            Single pushTime = (SlapTime - tongueTravelTime) * factor;
            pPawn.MovementComponent.StartFrogSlap(pPawn.MapPosition.x - posX,
                        pPawn.MapPosition.y + posY,
                        pushTime,
                        tongueTravelTime);
        }

        private void startNonBlockPostScript()
        {
            postScript.Play();
        }

        private void startBlockingPreScript()
        {
            preScript.Play();
        }

        /// <summary>
        /// Called from outside the frog to put it on the non-blocking path, whatever state it is
        /// in.
        /// </summary>
        public void SetDeviceAdquired()
        {
            changeState(FrogStates.NonBlockingDeviceAppearance);
            audioManager.PlaySound(SoundDefinition.DeviceShow);
        }

        /// <summary>
        /// Once Done, activation requests do not reach the base element, while deactivation always
        /// does. UpdateRequired follows isActive in both cases.
        /// </summary>
        public override void SetActive(bool isActive)
        {
 	        if (isActive == true)
            {
                if (currentState != FrogStates.Done)
                {
                    base.SetActive(isActive);
                }
            }
            else
            {
                base.SetActive(isActive);
            }
            
            UpdateRequired = isActive;
        }

        /// <summary>
        /// Takes the plane built at runtime by createPlaneComponent out of Components during an
        /// export; EditorDoneExport puts the same instance back.
        /// </summary>
        public override void EditorPrepareToExport()
        {
            base.EditorPrepareToExport();
            
            Components.Remove(planeComponent);
        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();
            
            Components.Add(planeComponent);
        }

        /// <summary>
        /// updateDynShaderParams writes these three parameters every frame from textureWidth,
        /// textureHeight and spriteUvCoords.
        /// </summary>
        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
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
		#endregion
	}
}
