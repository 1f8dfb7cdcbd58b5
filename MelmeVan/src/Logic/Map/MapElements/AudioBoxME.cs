/*
 * Places an interactive sprite on the map that opens the audiogram tool when the player stands
 * near it and presses a button. OnInitialize resolves the sprite from SpriteId and builds a
 * textured plane component. OnPreBeginPlay reads the texture size, looks up the audiogram scene
 * and the player pawn, and registers the shader parameters. Each OnUpdate advances the animator
 * and, outside editor mode, runs the Waiting/Reading state machine. It then refreshes the sprite
 * UVs and pushes texture size and UVs to the shader. The editor methods rebuild the plane and
 * register its shader parameters again whenever the layer or sprite changes.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Player;
using Tomahawk.Runtime;
using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.UI;
using Tomahawk.Runtime.Logic.UI;
using Microsoft.Xna.Framework.Input;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Audio;

namespace MelmeVan.Logic.Map.MapElements
{
    public class AudioBoxME : MapElement
    {
        /// <summary>
        /// Catalog and sprite name joined by a dot, which initializeSprite splits, so "Props.Box"
        /// means sprite "Box" in catalog "Props".
        /// </summary>
        [XmlElement("Sprite")]
        public string SpriteId = "";

        [XmlElement("Animation")]
        public string Animation = "";

        [XmlElement("Effect")]
        public string Effect = "";

        /// <summary>
        /// Map-space radius for checkPlayerProximity; the player must be strictly closer than this.
        /// </summary>
        [XmlElement("ThreesholdDistance")]
        public float ThreesholdDistance = 15;

        private Map parentMap;
        private XMaterialPlaneComponent planeComponent;
        private SpriteCatalog spriteCatalog;
        private SpriteAnimator spriteAnimator;
        private SpriteDefinition spriteDef;

        /// <summary>
        /// Both stay -1 until getSizeFromTexture reads them from the plane's diffuse map; they are
        /// sent to the shader as TxSizeX/TxSizeY and scale GetAbsoluteDimensions.
        /// </summary>
        private int textureHeight = -1;
        private int textureWidth = -1;
        /// <summary>
        /// Sprite rectangle as X, Y, Z, W texture coordinates, filled by getSpriteStatus each
        /// update; GetAbsoluteDimensions uses Z-X and W-Y as the spans.
        /// </summary>
        private Vector4 spriteUvCoords = new Vector4();

        private Vector2 _dT = Vector2.Zero;

        /// <summary>
        /// Waiting polls distance and the open button; Reading keeps the audiogram up until a close
        /// button is pressed.
        /// </summary>
        private enum AudioToolStates { Reading, Waiting }
        private AudioToolStates state;
        private AudiogramToolScene audiogramPopUp;

        private AudioManager audioManager;

        private PlayerPawn pPawn;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Not pausable: showAudiogram pauses the world, and the close input is read in this
            // element's own later updates.
            this.UpdateRequired = true;
            this.PausableObject = false;


            parentMap = (Map)this.parent;
            // Order matters: createPlaneComponent reads spriteCatalog.Texture, which
            // initializeSprite sets.
            initializeSprite();
            createPlaneComponent();

            audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");
        }


        private void initializeSprite()
        {
            // An id with no dot gives a one-element array, and indexing [1] then throws; parts
            // after the second are ignored.
            string[] splitSprite = this.SpriteId.Split('.');

            this.spriteCatalog = parentMap.GetSpriteCatalog(splitSprite[0]);
            this.spriteDef = this.spriteCatalog.GetSprite(splitSprite[1]);

            // Only animated definitions get an animator; otherwise spriteAnimator stays null and
            // getSpriteStatus reads coordinates straight from spriteDef.
            if (spriteDef is AnimSpriteDefinition)
            {
                this.spriteAnimator = new SpriteAnimator((AnimSpriteDefinition)this.spriteDef);
                this.spriteAnimator.Initialize();
            }
            // Also reached from EditorUpdateSprite, so changing the sprite returns the box to
            // Waiting.
            state = AudioToolStates.Waiting;
        }

        private void createPlaneComponent()
        {
            // The plane is created with this element as owner, configured, initialized, and only
            // then added as a component.
            this.planeComponent = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this);

            this.planeComponent.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
            this.planeComponent.Material.DiffuseMapName = this.spriteCatalog.Texture;

            // Layer and scale are set only at creation, which is why EditorUpdateLayer rebuilds
            // the whole plane.
            this.planeComponent.Layer = getRenderLayerFromLayer();
            this.planeComponent.ResourcePool = Tomahawk.Runtime.Resources.ResourceManager.ResourcePool.World;

            this.planeComponent.Initialize();
            
            this.AddComponent(planeComponent);

            float scale = GetScaleFromLayer(this.Layer);
            this.planeComponent.SceneNode.Scale = new Vector3(scale);
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            // First read of the texture size; editor rebuilds later set refreshTextureSize to read
            // it again.
            getSizeFromTexture();

            // In editor mode audiogramPopUp stays null; showAudiogram, its only user, runs only
            // outside editor mode.
            if (!IsEditorMode)
            {
                loadAudiogram();
            }

            // Takes the pawn of the first controller; the 'as' cast leaves pPawn null if that pawn
            // is not a PlayerPawn.
            this.pPawn = XWorld.Instance.GetControllers()[0].ControlledPawn as PlayerPawn;


            // The shader parameters must exist before the first updateDynShaderParams call writes
            // through them.
            if (this.planeComponent != null)
            {
                this.getSpriteStatus();
                this.createDynShaderParams(this.planeComponent);
            }
        }

        /// <summary>
        /// Set by the editor rebuild methods so the next OnUpdate reads the texture size again from
        /// the new plane.
        /// </summary>
        private bool refreshTextureSize = false;

        private void getSizeFromTexture()
        {
            this.textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            this.textureWidth = planeComponent.QuadModel.DiffuseMapWidth;
            refreshTextureSize = false;
        }

        private void loadAudiogram()
        {
            audiogramPopUp = (AudiogramToolScene)XWorld.Instance.GetObject("AudiogramTool");
        }


        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (this.spriteAnimator != null)
            {
                this.spriteAnimator.Update(elapsedTime);
            }

            if (!IsEditorMode)
            {
                // checkPlayerProximity may switch to Reading, and showAudiogram then runs from the
                // following update on.
                switch (state)
                {
                    case AudioToolStates.Waiting:
                        checkPlayerProximity(elapsedTime);
                        break;
                    case AudioToolStates.Reading:

                        showAudiogram(elapsedTime);
                        break;
                }
            }

            if (refreshTextureSize)
                this.getSizeFromTexture(); //By default it is -1/-1; We wait one frame to get the texture size

            // Runs after the state machine, so a sprite swap made this update reaches the shader
            // at once. With an animator the coordinates come from the animator instead, and a swap
            // of spriteDef does not change them.
            this.getSpriteStatus();
            this.updateDynShaderParams();
        }

        private void checkPlayerProximity(float elapsedTime)
        {
            InputManager input = Engine.Instance.InputManager;
            PlayerManager.Player player = Engine.Instance.PlayerManager.DefaultPlayer;

            //check if the player is close enough to the audiobox
            this._dT.X = pPawn.MapPosition.x - this.MapPosition.x;
            this._dT.Y = pPawn.MapPosition.y - this.MapPosition.y;

            // Length is never negative, so Abs leaves it unchanged. Example: pawn at (13, 4) and
            // box at (5, -2) give offset (8, 6) and distance 10, inside the default threshold of
            // 15.
            float distance = Math.Abs(_dT.Length());

            //WHEN the player is close change the state AND THE ICON
            if (distance < ThreesholdDistance)
            {
                // Reassigned on every in-range update, and set back to "AudioBox" on every
                // out-of-range update.
                spriteDef = this.spriteCatalog.GetSprite("AudioBoxB");

                //check if the player has pressed the button 
                if (input.TestButtonPressed(player.GamepadIndex, InputManager.THGamePadButtons.A) || input.TestKeyboardPressed(Keys.Space))
                {
                    // Either gamepad A on the default player's pad or the keyboard Space key opens
                    // the tool.
                    state = AudioToolStates.Reading;
                }
            }
            else
            {
                spriteDef = this.spriteCatalog.GetSprite("AudioBox");
            }
        }

        private void showAudiogram(float elapsedTime)
        {

            


            //SHOW AUDIOGRAM
            MelmeVanManager gameManager = (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager");
            // Opens only once: after Activate the popup is Active, so this block is skipped on
            // later updates. While the pause scene is up it does not open, and the state stays
            // Reading, so it tries again on the next update.
            if (!audiogramPopUp.Active && !gameManager.PauseSceneActive)
            {
                //1 - Show the AudiogramButton
                audiogramPopUp.Visible = true;

                //2 - ACTIVATE THE AUDIOGRAM SCENE
                audiogramPopUp.Activate();

                spriteDef = this.spriteCatalog.GetSprite("AudioBox");

                audioManager.PlaySound(SoundDefinition.OpenAudioTool);

                XWorld.Instance.PauseGame(true); //we pause the game.

            }

            // HIDE AUDIOGRAM
            InputManager input = Engine.Instance.InputManager;
            PlayerManager.Player player = Engine.Instance.PlayerManager.DefaultPlayer;

            // Also checked in the same update that opened the popup; B, Back or Enter closes it.
            if (input.TestButtonPressed(player.GamepadIndex, InputManager.THGamePadButtons.B) ||
                   input.TestButtonPressed(player.GamepadIndex, InputManager.THGamePadButtons.Back) ||
                   input.TestKeyboardPressed(Keys.Enter))
            {

                // Skipped while the pause scene is active, so resumeGame's PauseGame(false) is not
                // issued while that scene shows.
                if (!gameManager.PauseSceneActive)
                {
                    audioManager.PlaySound(SoundDefinition.CloseAudioTool);
                    resumeGame();
                }
                
            }
        }

        /// <summary>
        /// Undoes showAudiogram's opening steps and returns to Waiting, where the distance check
        /// runs again.
        /// </summary>
        private void resumeGame()
        {
            this.audiogramPopUp.Visible = false;
            this.audiogramPopUp.Deactivate();
            XWorld.Instance.PauseGame(false);
            state = AudioToolStates.Waiting;
        }

        /// <summary>
        /// Takes the coordinates from the animator's current frame when there is one, otherwise
        /// from the static definition, passing -1 as given.
        /// </summary>
        private void getSpriteStatus()
        {
            if (this.spriteAnimator != null)
            {
                this.spriteAnimator.GetSpriteCoords(out this.spriteUvCoords.X, out this.spriteUvCoords.Y,
                    out this.spriteUvCoords.Z, out this.spriteUvCoords.W);
            }
            else
            {
                this.spriteDef.GetSpriteCoords(-1, out this.spriteUvCoords.X, out this.spriteUvCoords.Y,
                    out this.spriteUvCoords.Z, out this.spriteUvCoords.W);
            }
        }
        // --------------------------------------------

        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            // Registers the three parameters on the current plane's quad. Each plane rebuild must
            // call this again, because updateDynShaderParams writes through these fields.
            this.dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            this.dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            this.dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        /// <summary>
        /// Pushes width, height and UVs on every update; until the texture size is read, the sizes
        /// sent are -1.
        /// </summary>
        private void updateDynShaderParams()
        {

            this.dynParam_SizeX.Set(ref this.textureWidth);
            this.dynParam_SizeY.Set(ref this.textureHeight);
            this.dynParam_SpriteUvs.Set(ref this.spriteUvCoords);

        }

        


        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            // Releases only the plane component; the sprite references are left as they are.
            destroyPlaneComponent();
        }

        #region Editor methods

        public override Vector2 GetAbsoluteDimensions()
        {
            // Example: UVs X=0 and Z=0.25 on a texture 512 pixels wide give 128 pixels of width,
            // which is then multiplied by the layer scale and MapSize. While the size is still -1
            // the result is negative.
            Vector2 spriteSize = new Vector2((spriteUvCoords.Z - spriteUvCoords.X) * this.textureWidth, (spriteUvCoords.W - spriteUvCoords.Y) * this.textureHeight);
            return GetScaleFromLayer(this.Layer) * MapSize * spriteSize;
        }


        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);

            if (this.planeComponent != null)
            {
                // Hides or shows the plane together with the active flag.
                this.planeComponent.SetVisible(isActive, true);
            }

            // As in KikarazuME, an inactive box stops updating, so it runs no proximity check and
            // cannot open the tool.
            this.UpdateRequired = isActive;
        }

        public override void EditorUpdateLayer()
        {
            base.EditorUpdateLayer();

            // Layer and scale are applied only in createPlaneComponent, so the plane is destroyed
            // and rebuilt, its shader parameters are registered again, and the texture size is
            // read on the next update.
            destroyPlaneComponent();

            createPlaneComponent();
            this.createDynShaderParams(this.planeComponent);

            refreshTextureSize = true;

        }

        public void EditorUpdateSprite()
        {
            // Drops the sprite references and reads SpriteId again, which also resets the state to
            // Waiting. The plane is then rebuilt so it picks up the new catalog texture.
            destroySprite();

            initializeSprite();

            destroyPlaneComponent();

            createPlaneComponent();
            this.createDynShaderParams(this.planeComponent);

            refreshTextureSize = true;
        }

        private void destroyPlaneComponent()
        {
            // Once planeComponent is null, further calls do nothing.
            if (this.planeComponent != null)
            {
                this.Components.Remove(planeComponent);
                this.planeComponent.Destroy();
                this.planeComponent = null;
            }
        }

        private void destroySprite()
        {
            // Only clears references; nothing is released on the catalog, definition or animator.
            if (this.spriteCatalog != null)
            {
                this.spriteCatalog = null;
            }

            if (this.spriteDef != null)
            {
                this.spriteDef = null;
            }

            if (this.spriteAnimator != null)
            {
                this.spriteAnimator = null;
            }

        }

        public override void EditorPrepareToExport()
        {
            // Detaches the plane for the export; EditorDoneExport adds the same planeComponent
            // back, so the two must be paired.
            base.EditorPrepareToExport();

            // --- Remove 2D object temporary references
            this.Components.Remove(planeComponent);
        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();

            // --- Restore 2D object after export
            this.Components.Add(planeComponent);
        }

        #endregion

        #region Shader methods

        /// <summary>
        /// Created by createDynShaderParams and written by updateDynShaderParams; null until
        /// OnPreBeginPlay or an editor rebuild.
        /// </summary>
        private Tomahawk.Runtime.Rendering.ShaderParameterUpdater.IntShaderParam dynParam_SizeX;
        private Tomahawk.Runtime.Rendering.ShaderParameterUpdater.IntShaderParam dynParam_SizeY;
        private Tomahawk.Runtime.Rendering.ShaderParameterUpdater.Vector4ShaderParam dynParam_SpriteUvs;

        #endregion
    }
}
