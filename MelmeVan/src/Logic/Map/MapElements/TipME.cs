/*
 * A map element that draws a sprite on a textured plane and opens a tip popup when the player
 * comes near, taking control away from the player until the popup closes. OnInitialize resolves
 * the sprite from the parent map's catalog and builds the plane. OnPreBeginPlay then reads the
 * texture size, binds the popup outside editor mode, finds the player controller and registers the
 * shader parameters. Each OnUpdate advances any animation and runs the Waiting/Reading state
 * machine. It then recomputes the sprite UVs and pushes the texture size and UVs to the shader.
 * The editor methods rebuild the plane, re-register the parameters and flag the texture size to be
 * reread on the next update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Tomahawk.Runtime;
using static Tomahawk.Runtime.Resources.ResourceManager;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Input;
using MelmeVan.Logic.Sprite;

namespace MelmeVan.Logic.Map.MapElements {
    public class TipME : MapElement {

        /// <summary>
        /// In Waiting, each update checks the player's distance; in Reading, each update waits for
        /// the popup to turn inactive.
        /// </summary>
        enum tipStates { Reading, Waiting };

        [XmlElement("Sprite")]
        public string SpriteId = "";
        [XmlElement("Animation")]
        public string Animation = "";
        [XmlElement("Effect")]
        public string Effect = "";
        [XmlElement("ThreesholdDistance")]
        public float ThreesholdDistance = 10.0f;
        [XmlElement("TipName")]
        public string TipName = "";

        private Map parentMap;
        private XMaterialPlaneComponent planeComponent;
        private SpriteCatalog spriteCatalog;
        private SpriteAnimator spriteAnimator;
        private SpriteDefinition spriteDef;
        private MelmeVanManager gameManager;
        tipStates state;
        private MelmeVan.Logic.UI.TipScene tipPopUp;
        /// <summary>
        /// False until the tip has been shown once; while false, merely entering range opens the
        /// tip, and afterwards a button press is required.
        /// </summary>
        bool isRead;
        AudioManager audioManager;
        private MelmeVan.Logic.Pawns.PlayerController pCtrl;

        /// <summary>
        /// Both stay -1 until getSizeFromTexture copies them from the plane's quad in
        /// OnPreBeginPlay or after an editor rebuild.
        /// </summary>
        int textureHeight = -1;
        int textureWidth = -1;
        Vector4 spriteUvCoords = new Vector4();
        /// <summary>
        /// Set by the editor rebuild methods so that the next OnUpdate rereads the size from the
        /// new plane.
        /// </summary>
        bool refreshTextureSize = false;

        protected override void OnInitialize() {
            base.OnInitialize();
            UpdateRequired = true;
            PausableObject = false;
            gameManager = (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager");
            // The parent must be a Map; any other parent makes this cast throw, and
            // initializeSprite needs the map's catalogs.
            parentMap = (Map)parent;
            initializeSprite();
            createPlaneComponent();
            audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");
        }

        private void initializeSprite() {
            // SpriteId is read as "catalog.sprite": "cat.spr" gives catalog "cat" and sprite
            // "spr"; any segment after a second dot is ignored, and an id with no dot makes
            // data[1] throw.
            string[] data = SpriteId.Split('.');
            spriteCatalog = parentMap.GetSpriteCatalog(data[0]);
            spriteDef = spriteCatalog.GetSprite(data[1]);
            // Only animated definitions get an animator; a static definition is read through
            // spriteDef in getSpriteStatus instead.
            MelmeVan.Logic.Sprite.AnimSpriteDefinition sprite = spriteDef as MelmeVan.Logic.Sprite.AnimSpriteDefinition;
            if (sprite != null) {
                spriteAnimator = new SpriteAnimator(sprite);
                spriteAnimator.Initialize();
            }
            // Also resets the tip to Waiting when EditorUpdateSprite reinitializes the sprite.
            state = tipStates.Waiting;
        }

        private void createPlaneComponent() {
            // The plane is configured before Initialize and only then added to Components; its
            // diffuse texture is the catalog's texture, so spriteCatalog must already be set.
            planeComponent = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
            planeComponent.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
            planeComponent.Material.DiffuseMapName = spriteCatalog.Texture;
            planeComponent.ResourcePool = ResourcePool.Game;
            planeComponent.Layer = getRenderLayerFromLayer();
            planeComponent.Initialize();
            AddComponent(planeComponent);
            // GetAbsoluteDimensions applies the same layer scale, so the drawn plane and the
            // reported map size agree.
            float scale = GetScaleFromLayer(Layer);
            planeComponent.SceneNode.Scale = new Vector3(scale);
        }

        protected override void OnPreBeginPlay() {
            base.OnPreBeginPlay();
            getSizeFromTexture();
            if (!IsEditorMode) { loadTip(); }
            // The first registered controller is treated as the player's.
            pCtrl = XWorld.Instance.GetControllers()[0] as MelmeVan.Logic.Pawns.PlayerController;
            // Fills the UVs before the first frame so that GetAbsoluteDimensions and the shader
            // have values.
            getSpriteStatus();
            // Shader parameters attach to the current plane's quad; a plane rebuilt by the editor
            // methods gets its own there.
            createDynShaderParams(planeComponent);
        }

        private void getSizeFromTexture() {
            textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            textureWidth = planeComponent.QuadModel.DiffuseMapWidth;
            refreshTextureSize = false;
        }

        private void loadTip() {
            this.tipPopUp = (MelmeVan.Logic.UI.TipScene)XWorld.Instance.GetObject("TipPanel");
            tipPopUp.TipName = TipName;
        }

        /// <summary>
        /// Holds the player-to-tip offset and is overwritten on each proximity check.
        /// </summary>
        Vector2 _dT = Vector2.Zero;

        protected override void OnUpdate(float elapsedTime) {
            base.OnUpdate(elapsedTime);
            if (spriteAnimator != null) { spriteAnimator.Update(elapsedTime); }
            if (!IsEditorMode) {
                switch (state) {
                    case tipStates.Waiting:
                        checkPlayerProximity(elapsedTime);
                        break;
                    case tipStates.Reading:
                        // The popup deactivating itself is what ends reading; control returns and
                        // CloseTip plays once, because the state goes back to Waiting.
                        if (!tipPopUp.Active) {
                            resumeGame();
                            audioManager.PlaySound(MelmeVan.Logic.Audio.SoundDefinition.CloseTip);
                        }
                        break;
                    default:
                        break;
                }
            }
            // Rereads the size only after an editor rebuild; UVs and shader values below are
            // refreshed every frame, in editor mode too.
            if (refreshTextureSize) { getSizeFromTexture(); }
            getSpriteStatus();
            updateDynShaderParams();
        }

        private void checkPlayerProximity(float elapsedTime) {
            Tomahawk.Runtime.Input.InputManager input = Engine.Instance.InputManager;
            Tomahawk.Runtime.Player.PlayerManager.Player player = Engine.Instance.PlayerManager.DefaultPlayer;
            if (pCtrl.IsAlive) {
                MelmeVan.Logic.Pawns.PlayerPawn playerPawn = pCtrl.ControlledPawn as MelmeVan.Logic.Pawns.PlayerPawn;
                _dT.X = playerPawn.MapPosition.x - this.MapPosition.x;
                _dT.Y = playerPawn.MapPosition.y - this.MapPosition.y;
                // Example: an offset of (3,4) gives 5, inside the default 10; an offset of (6,8)
                // gives exactly 10, which is not in range.
                float mag = System.Math.Abs(_dT.Length());
                if (mag < this.ThreesholdDistance) {
                    // Opens on gamepad A or Space, or automatically on the first approach while
                    // isRead is still false.
                    if (input.TestButtonPressed(player.GamepadIndex, InputManager.THGamePadButtons.A) || input.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Space) || !isRead) {
                        // Not opened while the manager reports that the pause or options screen
                        // was just deactivated.
                        if (!(gameManager.PauseRecentlyDeactivated || gameManager.OptionsRecentlyDeactivated)) {
                            this.tipPopUp.TipName = TipName;
                            state = tipStates.Reading;
                            isRead = true;
                            // Player input stays off until resumeGame runs when the popup closes.
                            pCtrl.ControlledByPlayer = false;
                            showTip();
                        }
                    }
                    else if (isRead) {
                        // An already-read tip with the player in range and no press shows
                        // letter_open2B; out of range it shows letter_open2. These swaps only show
                        // when there is no animator, since getSpriteStatus reads the animator
                        // first.
                        this.spriteDef = spriteCatalog.GetSprite("letter_open2B");
                    }
                }
                else if (isRead) {
                    this.spriteDef = spriteCatalog.GetSprite("letter_open2");
                }
            }
        }

        /// <summary>
        /// Makes the popup visible and activates it, switches to the opened-letter sprite and plays
        /// OpenTip.
        /// </summary>
        private void showTip() {
            this.tipPopUp.Visible = true;
            this.tipPopUp.Activate();
            this.spriteDef = spriteCatalog.GetSprite("letter_open2");
            audioManager.PlaySound(MelmeVan.Logic.Audio.SoundDefinition.OpenTip);
        }

        private void resumeGame() {
            this.state = tipStates.Waiting;
            this.pCtrl.ControlledByPlayer = true;
        }

        /// <summary>
        /// The UV rectangle is packed as X,Y for one corner and Z,W for the other, matching the
        /// subtractions in GetAbsoluteDimensions.
        /// </summary>
        private void getSpriteStatus() {
            if (spriteAnimator != null) {
                spriteAnimator.GetSpriteCoords(out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            }
            else {
                spriteDef.GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            }
        }

        #region Destroy
        public override void OnBeforeDestroy() {
            base.OnBeforeDestroy();
            destroyPlaneComponent();
        }
        #endregion

        #region Map interface
        public override Vector2 GetAbsoluteDimensions() {
            // Example: UVs X=0.25, Z=0.5 on a 512-wide texture give 128 pixels of width, which is
            // then scaled by the layer scale and MapSize; before the texture size is read, the -1
            // sizes give negative dimensions.
            Vector2 baseDimension = new Vector2((spriteUvCoords.Z - spriteUvCoords.X) * textureWidth, (spriteUvCoords.W - spriteUvCoords.Y) * textureHeight);
            return GetScaleFromLayer(Layer) * MapSize * baseDimension;
        }
        public override void SetActive(bool isActive) {
            base.SetActive(isActive);
            // Hides the plane and stops updates while the element is inactive.
            if (planeComponent != null) { planeComponent.SetVisible(isActive, true); }
            UpdateRequired = isActive;
        }
        #endregion

        #region Editor
        /// <summary>
        /// A new layer needs a new plane, and the shader parameters must be registered again on its
        /// quad because the old ones belonged to the destroyed plane.
        /// </summary>
        public override void EditorUpdateLayer() {
            base.EditorUpdateLayer();
            destroyPlaneComponent();
            createPlaneComponent();
            createDynShaderParams(planeComponent);
            refreshTextureSize = true;
        }
        /// <summary>
        /// The sprite is rebuilt first because createPlaneComponent takes its texture from
        /// spriteCatalog.
        /// </summary>
        public void EditorUpdateSprite() {
            destroySprite();
            initializeSprite();
            destroyPlaneComponent();
            createPlaneComponent();
            createDynShaderParams(planeComponent);
            refreshTextureSize = true;
        }
        /// <summary>
        /// Removes the plane from Components before destroying it; nulling it makes repeated calls
        /// do nothing.
        /// </summary>
        private void destroyPlaneComponent() {
            if (planeComponent != null) {
                this.Components.Remove(planeComponent);
                planeComponent.Destroy();
                planeComponent = null;
            }
        }
        private void destroySprite() {
            if (spriteCatalog != null) { spriteCatalog = null; }
            if (spriteDef != null) { spriteDef = null; }
            if (spriteAnimator != null) { spriteAnimator = null; }
        }
        /// <summary>
        /// Takes the plane out of Components for the export; EditorDoneExport puts it back, so the
        /// two calls must come in pairs.
        /// </summary>
        public override void EditorPrepareToExport() {
            base.EditorPrepareToExport();
            this.Components.Remove(planeComponent);
        }
        public override void EditorDoneExport() {
            base.EditorDoneExport();
            this.Components.Add(planeComponent);
        }
        #endregion

        #region ShaderParams
        Tomahawk.Runtime.Rendering.ShaderParameterUpdater.IntShaderParam dynParam_SizeX;
        Tomahawk.Runtime.Rendering.ShaderParameterUpdater.IntShaderParam dynParam_SizeY;
        Tomahawk.Runtime.Rendering.ShaderParameterUpdater.Vector4ShaderParam dynParam_SpriteUvs;

        /// <summary>
        /// These names are the parameters the quad's shader receives; each new plane needs its own
        /// registrations.
        /// </summary>
        private void createDynShaderParams(XMaterialPlaneComponent plane) {
            dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }
        /// <summary>
        /// Runs every update, so createDynShaderParams must have run first or these fields are
        /// null.
        /// </summary>
        private void updateDynShaderParams() {
            dynParam_SizeX.Set(ref textureWidth);
            dynParam_SizeY.Set(ref textureHeight);
            dynParam_SpriteUvs.Set(ref spriteUvCoords);
        }
        #endregion

    }
}
