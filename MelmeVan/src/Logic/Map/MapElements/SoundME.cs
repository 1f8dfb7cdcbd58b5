/*
 * Implements an area sound that plays while the player pawn is within ThreesholdDistance.
 * OnInitialize requests the cue and pauses it at once. Each update outside the editor then
 * recomputes the distance, which picks Waiting or Playing. In Playing, every SoundLapse seconds
 * the cue is recreated if disposed, resumed if paused and, for looping sounds, given the scaled
 * distance. Waiting pauses looping cues and leaves others to finish. Only in editor mode is a
 * debug plane made, showing the editor "Stencil" sprite; its size and UVs drive the shader
 * parameters and GetAbsoluteDimensions. The cue is stopped after the element is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Tomahawk.Runtime.Logic;
using XE = Tomahawk.Runtime.Engine;
using RM = Tomahawk.Runtime.Resources.ResourceManager;
using RDR = Tomahawk.Runtime.Rendering;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using MelmeVan.Logic.AI;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Scripts;
using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.Audio;

namespace MelmeVan.Logic.Map.MapElements
{
    public class SoundME : MapElement
    {
        [XmlElement("ThreesholdDistance")]
        public float ThreesholdDistance = 10.0f;

        [XmlElement("PlayTime")]
        public float PlayTime = 3.0f;

        /// <summary>
        /// Multiplies the distance sent to the cue's "Distance" variable: 4 units away with the
        /// default 5 sends 20.
        /// </summary>
        [XmlElement("Volume Reduction")]
        public float SoundVolume = 5;

        [XmlElement("Loop")]
        public bool IsLoop;

        [XmlElement("SoundID")]
        public SoundDefinition SoundID;

        /// <summary>
        /// Seconds of continuous proximity between start or resume attempts. With zero, any frame
        /// with positive elapsed time makes an attempt.
        /// </summary>
        [XmlElement("Sound Lapse")]
        public float SoundLapse;

        int textureHeight = -1;
        int textureWidth = -1;
        Vector4 spriteUvCoords = new Vector4();
        /// <summary>
        /// A field rather than a constant because the shader setter takes it by ref.
        /// </summary>
        int DEBUG_TEXTURE_SIZE = 128;

        Vector2 _dT = Vector2.Zero;

        Map parentMap;

        XMaterialPlaneComponent debugPlane;

        SpriteCatalog spriteCatalog;
        SpriteAnimator spriteAnimator;
        SpriteDefinition spriteDef;

        AudioManager audioManager;
        Cue cue;
        /// <summary>
        /// The last measured distance; checkPlayerProximity sets it and startPlaying reads it.
        /// </summary>
        float distance;
        private float soundTimer;

        enum states
        {
            Waiting,
            Playing
        }
        states currentState;

        PlayerPawn pPawn;
        bool refreshTextureSize;

        private RDR.ShaderParameterUpdater.IntShaderParam dynParam_SizeX;
        private RDR.ShaderParameterUpdater.IntShaderParam dynParam_SizeY;
        private RDR.ShaderParameterUpdater.Vector4ShaderParam dynParam_SpriteUvs;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            base.UpdateRequired = true;

            parentMap = (Map)parent;

            createPlaneComponent();

            audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");
            cue = audioManager.PlaySound(SoundID);
            // Pausing right away means a cue already exists before the player comes near, and
            // Playing only has to resume it.
            cue.Pause();

            currentState = states.Waiting;

        }

        private void createPlaneComponent()
        {
            if (this.IsEditorMode)
            {
                SpriteCatalog editor = (parent as Map).GetSpriteCatalog("Editor");
                // Copies the stencil sprite's UVs into spriteUvCoords, which the debug plane and
                // GetAbsoluteDimensions then use.
                editor.GetSprite("Stencil").GetSpriteCoords(-1, out this.spriteUvCoords.X, out this.spriteUvCoords.Y, out this.spriteUvCoords.Z, out this.spriteUvCoords.W);

                debugPlane = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
                debugPlane.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
                debugPlane.Material.DiffuseMapName = editor.Texture;

                debugPlane.ResourcePool = RM.ResourcePool.Game;
                debugPlane.Layer = RDR.RenderManager.Layers.Fog;
                debugPlane.Initialize();

                AddComponent(debugPlane);

                setDebugPlanePosition();
            }

        }

        private void setDebugPlanePosition()
        {

            DEBUG_TEXTURE_SIZE = 128;
            textureWidth = textureHeight = DEBUG_TEXTURE_SIZE;

            float scale = GetScaleFromLayer(Layer);
            // X and Y get four times the layer scale, so the marker is drawn larger than the layer
            // alone would make it.
            debugPlane.SceneNode.Scale = new Vector3(scale * 4, scale * 4, scale);


        }


        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();


            // Looked up once here; checkPlayerProximity dereferences it every update outside the
            // editor.
            pPawn = XWorld.Instance.GetControllers()[0].ControlledPawn as PlayerPawn;

            if (debugPlane != null)
            {
                createDynShaderParams(this.debugPlane);
            }

        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (!this.IsEditorMode)
            {
                checkPlayerProximity(elapsedTime);

                switch (currentState)
                {
                    case states.Waiting:
                        // Leaving the range resets the timer, so the next entry waits a full
                        // SoundLapse again.
                        soundTimer = 0;
                        // Non-looping cues are not paused here and simply play to their end.
                        if (cue.IsPlaying && IsLoop)
                            cue.Pause();

                        break;
                    case states.Playing:
                        // Called every frame while in range; the timer inside decides when the cue
                        // is actually touched.
                        startPlaying(elapsedTime);
                        break;
                }

            }

            if (debugPlane != null)
            {
                updateDynShaderParams();
            }
        }

        private void checkPlayerProximity(float elapsedTime)
        {

            _dT.X = pPawn.MapPosition.x - MapPosition.x;
            _dT.Y = pPawn.MapPosition.y - MapPosition.y;

            distance = System.Math.Abs(_dT.Length());

            if (distance < ThreesholdDistance)
            {
                currentState = states.Playing;
            }
            else
                currentState = states.Waiting;
        }

        private void startPlaying(float elapsedTime)
        {
            soundTimer += elapsedTime;

            // With SoundLapse 1 at 60 frames per second, the timer passes 1 on the 61st frame in
            // range.
            if (soundTimer > SoundLapse)
            {
                soundTimer = 0.0f;

                // A cue that has finished is disposed, so a fresh one is requested from the audio
                // manager.
                if (cue.IsDisposed)
                    cue = audioManager.PlaySound(SoundID);

                if (cue.IsPaused)
                    cue.Resume();

                if( IsLoop & cue.IsPlaying)
                    cue.SetVariable("Distance", distance * SoundVolume);
            }
        }

        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        private void updateDynShaderParams()
        {

            // Uses the fixed debug size, so the shader sees 128 by 128 regardless of textureWidth
            // and textureHeight.
            dynParam_SizeX.Set(ref DEBUG_TEXTURE_SIZE);
            dynParam_SizeY.Set(ref DEBUG_TEXTURE_SIZE);
            dynParam_SpriteUvs.Set(ref spriteUvCoords);
        }


        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();

            destroyPlaneComponent();


        }

        /// <summary>
        /// The sprite size is the marker's, set with its plane.
        /// </summary>
        public override Vector2 GetAbsoluteDimensions()
        {

            Vector2 size = new Vector2((spriteUvCoords.Z - spriteUvCoords.X) * textureWidth,
                                                  (spriteUvCoords.W - spriteUvCoords.Y) * textureHeight);

            return (GetScaleFromLayer(Layer) * MapSize) * size;
        }

        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);

            if (debugPlane != null)
                debugPlane.SetVisible(isActive, true);

            // Also turns updates on or off, so an inactive sound stops checking the player.
            base.UpdateRequired = isActive;
        }

        public override void OnAfterDestroy()
        {
            base.OnAfterDestroy();
            if (!cue.IsDisposed)
                cue.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
        }

        public override void EditorUpdateLayer()
        {
            base.EditorUpdateLayer();
            // The plane is rebuilt for the new layer, and shader parameters are added to the new
            // plane's quad model.
            destroyPlaneComponent();
            createPlaneComponent();
            if (debugPlane != null)
                createDynShaderParams(debugPlane);
            refreshTextureSize = true;
        }

        public void EditorUpdateSprite()
        {
            // Also drops the sprite references before the plane is rebuilt.
            destroySprite();
            destroyPlaneComponent();
            createPlaneComponent();
            if (debugPlane != null)
                createDynShaderParams(debugPlane);
            refreshTextureSize = true;
        }

        private void destroyPlaneComponent()
        {
            // Removed from Components before Destroy, then nulled, so later null checks skip it.
            if (debugPlane != null)
            {
                Components.Remove(debugPlane);
                debugPlane.Destroy();
                debugPlane = null;

            }
        }

        private void destroySprite()
        {
            if (spriteCatalog != null)
                spriteCatalog = null;
            if (spriteDef != null)
                spriteDef = null;
            if (spriteAnimator != null)
                spriteAnimator = null;
        }

        public override void EditorPrepareToExport()
        {
            base.EditorPrepareToExport();
            // Pairs with EditorDoneExport, which re-adds the same plane reference.
            this.Components.Remove(debugPlane);
        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();
            this.Components.Add(debugPlane);

        }

    }
}
