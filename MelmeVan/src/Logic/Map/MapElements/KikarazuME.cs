/*
 * Places a sprite on the map that reacts once when the player comes near. It plays a sound and
 * starts its run animation, then moves right while the "WalkR" animation plays and deactivates
 * itself after LifeTime seconds of walking. Setup and rendering follow the same sequence as
 * AudioBoxME: OnInitialize resolves the sprite and builds a plane, OnPreBeginPlay reads the
 * texture size and registers shader parameters, and each OnUpdate pushes UVs and texture size to
 * the shader. Outside editor mode and while Active, a Waiting, Running, Done state machine drives
 * the behaviour.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Audio;
using System.Collections.Generic;

namespace MelmeVan.Logic.Map.MapElements
{
    public class KikarazuME : MapElement
    {
        [XmlElement("Sprite")]
        public string SpriteId = "";

        [XmlElement("Animation")]
        public string Animation = "";

        [XmlElement("Effect")]
        public string Effect = "";

        /// <summary>
        /// Trigger radius in map units; the player must be strictly closer.
        /// </summary>
        [XmlElement("ThreesholdDistance")]
        public float ThreesholdDistance = 10;

        /// <summary>
        /// Seconds of "WalkR" time before the element finishes; the check uses &gt;, so reaching
        /// exactly LifeTime is not enough.
        /// </summary>
        [XmlElement("LifeTime")]
        public float LifeTime = 3;

        /// <summary>
        /// Added to MapPosition.x once per running update, not scaled by elapsedTime. A negative
        /// value moves the element left and skips the switch to "UpR".
        /// </summary>
        [XmlElement("RunningSpeed")]
        public float RunningSpeed = 2;

        private Map parentMap;
        private XMaterialPlaneComponent planeComponent;
        private SpriteCatalog spriteCatalog;
        private SpriteAnimator spriteAnimator;
        private SpriteDefinition spriteDef;

        private AudioManager audioManager;
        private List<SoundDefinition> catSounds;
        private Random randomSound;

        private int textureHeight = -1;
        private int textureWidth = -1;
        private Vector4 spriteUvCoords = new Vector4();

        /// <summary>
        /// Reset to zero when the run is triggered and advanced only in startRunning.
        /// </summary>
        private float lifeTimer;
        private states state;
        private PlayerPawn pPawn;


        /// <summary>
        /// Waiting checks distance, Running moves and times, Done deactivates; only
        /// createPlaneComponent sets Waiting again.
        /// </summary>
        private enum states { Waiting, Running, Done }
        private Vector2 _dT = Vector2.Zero;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            this.UpdateRequired = true;

            parentMap = (Map)this.parent;

            // Order matters: createPlaneComponent reads spriteCatalog.Texture, which
            // initializeSprite sets.
            initializeSprite();

            createPlaneComponent();

            audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");

        }

        private void initializeSprite()
        {
            // An id with no dot gives a one-element array, and indexing [1] then throws.
            string[] splitSprite = this.SpriteId.Split('.');

            this.spriteCatalog = parentMap.GetSpriteCatalog(splitSprite[0]);
            this.spriteDef = this.spriteCatalog.GetSprite(splitSprite[1]);

            // Without an animated definition, spriteAnimator stays null, and startRunning then
            // moves on every running update.
            if (spriteDef is AnimSpriteDefinition)
            {
                this.spriteAnimator = new SpriteAnimator((AnimSpriteDefinition)this.spriteDef);
                this.spriteAnimator.Initialize();
            }
        }

        private void createPlaneComponent()
        {
            this.planeComponent = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this);

            this.planeComponent.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
            this.planeComponent.Material.DiffuseMapName = this.spriteCatalog.Texture;

            this.planeComponent.Layer = getRenderLayerFromLayer();
            this.planeComponent.ResourcePool = Tomahawk.Runtime.Resources.ResourceManager.ResourcePool.World;

            this.planeComponent.Initialize();

            this.AddComponent(planeComponent);

            float scale = GetScaleFromLayer(this.Layer);
            this.planeComponent.SceneNode.Scale = new Vector3(scale);

            // Set whenever a plane is created, so both editor rebuild methods also return the
            // element to Waiting.
            state = states.Waiting;

        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            getSizeFromTexture();

            // The 'as' cast leaves pPawn null if the first controller's pawn is not a PlayerPawn.
            this.pPawn = XWorld.Instance.GetControllers()[0].ControlledPawn as PlayerPawn;

            this.getSpriteStatus();

            // Uses the plane created in OnInitialize; this must run before the first OnUpdate
            // writes these parameters.
            this.createDynShaderParams(this.planeComponent);

        }

         private void getSizeFromTexture()
        {
            this.textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            this.textureWidth = planeComponent.QuadModel.DiffuseMapWidth;
            refreshTextureSize = false;
        }

         /// <summary>
         /// Set by the editor rebuild methods so the next OnUpdate reads the texture size again.
         /// </summary>
         private bool refreshTextureSize = false;

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (this.spriteAnimator != null)
            {
                this.spriteAnimator.Update(elapsedTime);
            }


            if (!this.IsEditorMode)
            {
                // The state machine is skipped while inactive; destroy() clears Active, so the
                // Done case acts once.
                if (this.Active)
                {
                    switch (state)
                    {

                        case states.Waiting:
                            checkPlayerProximity(elapsedTime);
                            break;

                        case states.Running:
                            startRunning(elapsedTime);
                            break;

                        case states.Done:
                            
                            destroy();
                            break;
                    }
                }
            }
            

            if (refreshTextureSize)
                this.getSizeFromTexture(); //By default it is -1/-1; We wait one frame to get the texture size

            this.getSpriteStatus();
            this.updateDynShaderParams();
        }

        private void checkPlayerProximity(float elapsedTime)
        {
            //check if the player is close enough to the kicara
            this._dT.X = pPawn.MapPosition.x - this.MapPosition.x;
            this._dT.Y = pPawn.MapPosition.y - this.MapPosition.y;

            
            // Example: offset (6, 8) gives distance 10, which is not below the default threshold
            // of 10, so nothing happens yet.
            float distance = Math.Abs(_dT.Length());

            if (distance < ThreesholdDistance)
            {
                // Leaving Waiting makes the trigger fire only once.
                state = states.Running;
                lifeTimer = 0.0F;
                // The run starts in "UpR"; startRunning does nothing until the animator reports
                // "WalkR".
                if(RunningSpeed >= 0 && spriteAnimator != null)
                {
                    spriteAnimator.SetCurrentAnimation("UpR");
                }
                
                Random r = new Random();
                this.audioManager.PlaySound(SoundDefinition.Miau);
               
            }

        }


         /// <summary>
         /// Runs on every update while in Running.
         /// </summary>
         private void startRunning(float elapsedTime)
        {
            //change position of kicara
            if(spriteAnimator == null || spriteAnimator.GetCurrentAnim() == "WalkR")
            {
                // The element moves, and the timer counts, only during "WalkR" (always, with a
                // sprite that has no animation). Time spent in any other animation does not count
                // toward LifeTime.
                this.MapPosition.x += RunningSpeed;
                // Applies the changed MapPosition to the element's placement on each step.
                this.ApplyMapPositioning();
                lifeTimer += elapsedTime;
                // OnUpdate has already advanced the animator, so during "WalkR" it advances by
                // elapsedTime twice per update.
                if (this.spriteAnimator != null)
                    this.spriteAnimator.Update(elapsedTime);
                // Example: with LifeTime 3 and 0.5 seconds per update, six steps reach exactly 3.0
                // and the seventh, at 3.5, ends the run.
                if (lifeTimer > LifeTime)
                {
                    state = states.Done;
                }
            }

        }

        private void destroy()
        {
            // Ends the element by clearing Active; the plane component is not destroyed here.
            this.Active = false;
        }

        private void getSpriteStatus()
        {
            // Reads the animator's current frame when there is one, otherwise the static
            // definition, passing -1 as given.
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


        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            destroyPlaneComponent();
        }

        #region Editor methods

        public override Vector2 GetAbsoluteDimensions()
        {
            // The UV span times texture size gives the sprite's pixel size, scaled by layer and
            // MapSize; it is negative while the size is still -1.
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

            // An inactive element stops updating, so it neither checks distance nor moves.
            this.UpdateRequired = isActive;
        }

        public override void EditorUpdateLayer()
        {
            base.EditorUpdateLayer();

            // Layer and scale are applied only in createPlaneComponent, so the plane is rebuilt,
            // its parameters are registered again, and the texture size is read on the next
            // update.
            destroyPlaneComponent();

            createPlaneComponent();
            this.createDynShaderParams(this.planeComponent);

            refreshTextureSize = true;

        }

        public void EditorUpdateSprite()
        {
            // Reads SpriteId again and rebuilds the plane so it picks up the new catalog texture.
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
        /// Null until createDynShaderParams runs for the current plane.
        /// </summary>
        private Tomahawk.Runtime.Rendering.ShaderParameterUpdater.IntShaderParam dynParam_SizeX;
        private Tomahawk.Runtime.Rendering.ShaderParameterUpdater.IntShaderParam dynParam_SizeY;
        private Tomahawk.Runtime.Rendering.ShaderParameterUpdater.Vector4ShaderParam dynParam_SpriteUvs;

        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            // Each plane rebuild must call this again, because updateDynShaderParams writes
            // through these fields.
            this.dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            this.dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            this.dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        private void updateDynShaderParams()
        {

            // Sent on every update; the sizes are -1 until the texture size has been read.
            this.dynParam_SizeX.Set(ref this.textureWidth);
            this.dynParam_SizeY.Set(ref this.textureHeight);
            this.dynParam_SpriteUvs.Set(ref this.spriteUvCoords);

        }

        #endregion
    }
}
