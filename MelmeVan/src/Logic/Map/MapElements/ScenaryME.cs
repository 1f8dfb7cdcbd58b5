/*
 * Draws one map sprite as a textured plane. Each frame, the plane's shader receives the texture
 * size and the sprite's UV rectangle. The sprite ID names a catalog and a sprite within it.
 * Animated sprites get an animator that advances in OnUpdate and supplies the current frame's
 * coordinates; static sprites take their coordinates from the definition. Editor and script
 * changes rebuild the sprite and plane, then set flags so that shader parameters and texture size
 * are fetched again once the new quad model is ready. Scripts can learn through AnimationFinished
 * when a requested animation ends.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using MelmeVan.Logic.Sprite;
using Tomahawk.Runtime.Logic;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;
using static Tomahawk.Runtime.Resources.ResourceManager;
using System.Xml.Serialization;
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Resources;

namespace MelmeVan.Logic.Map.MapElements
{
    public class ScenaryME : MapElement
    {
        /// <summary>
        /// The owning Map, taken from parent; it supplies sprite catalogs and the play mode.
        /// </summary>
        private Map parentMap;
        private XMaterialPlaneComponent planeComponent;
        private SpriteCatalog spriteCatalog;
        private SpriteDefinition spriteDef;
        private SpriteAnimator spriteAnimator;
        /// <summary>
        /// Handles to the quad model's TxSizeX, TxSizeY and SpriteUvs shader parameters; they
        /// belong to one plane and are added again whenever the plane is rebuilt.
        /// </summary>
        private IntShaderParam dynParam_SizeX;
        private IntShaderParam dynParam_SizeY;
        private Vector4ShaderParam dynParam_SpriteUvs;

        [XmlElement("Sprite")]
        public String SpriteId = "";

        [XmlElement("Animation")]
        public String Animation = "";

        [XmlElement("Effect")]
        public String Effect = "";

        /// <summary>
        /// Set after a rebuild so the texture size is read again on the next update in which the
        /// quad is ready.
        /// </summary>
        private Boolean refreshTextureSize;
        /// <summary>
        /// Set after a rebuild so shader parameters are added to the new quad model once it reports
        /// ready.
        /// </summary>
        private Boolean recreateShaderUpdaters;
        private Boolean animationFinished;
        /// <summary>
        /// animationFinished becomes true only when a caller has requested notice here before the
        /// animator's end event fires.
        /// </summary>
        private Boolean animationFinishedRequired;

        /// <summary>
        /// Stays -1 until it is read from the loaded quad model.
        /// </summary>
        private int textureHeight = -1;
        private int textureWidth = -1;
        /// <summary>
        /// Sprite rectangle in texture UV space: X,Y is one corner and Z,W the opposite corner, as
        /// used by GetAbsoluteDimensions.
        /// </summary>
        private Vector4 spriteUvCoords = new Vector4();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            parentMap = (Map)parent;
            initializeSprite();
            createPlaneComponent();

            // A static sprite outside the editor needs no per-frame update, because its
            // coordinates never change.
            if (spriteAnimator != null || parentMap.PlayMode == Map.MapPlayMode.Editor)
            {
                UpdateRequired = true;
            }
        }

        private void initializeSprite()
        {
            // SpriteId has the form catalog.sprite: the first part picks a catalog from the map
            // and the second picks a sprite in it. An ID with no dot makes fields[1] throw
            // IndexOutOfRangeException.
            String[] fields = SpriteId.Split('.');
            spriteCatalog = parentMap.GetSpriteCatalog(fields[0]);
            spriteDef = spriteCatalog.GetSprite(fields[1]);

            // Only animated definitions get an animator, and its end event drives
            // AnimationFinished.
            AnimSpriteDefinition animSprite = spriteDef as AnimSpriteDefinition;
            if (animSprite != null)
            {
                spriteAnimator = new SpriteAnimator(animSprite);
                spriteAnimator.Initialize();
                spriteAnimator.AnimationFinished += new Engine.EngineNotification(spriteAnimator_AnimationFinished);
            }
        }

        private void createPlaneComponent()
        {
            planeComponent = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
            planeComponent.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
            planeComponent.ResourcePool = ResourcePool.Game;
            // The diffuse map is the whole catalog texture; the sprite's region is passed
            // separately through SpriteUvs.
            planeComponent.Material.DiffuseMapName = spriteCatalog.Texture;
            planeComponent.Layer = getRenderLayerFromLayer();
            planeComponent.Initialize();
            AddComponent(planeComponent);

            // The plane's scale comes from the element's layer, the same factor
            // GetAbsoluteDimensions uses.
            float scale = GetScaleFromLayer(Layer);
            planeComponent.SceneNode.Scale = new Vector3(scale);
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();
            // Runs before play so the shader already has the texture size and UVs for the first
            // frame.
            getSizeFromTexture();
            createDynShaderParams(planeComponent);

            if (refreshTextureSize)
            {
                getSizeFromTexture();
            }

            getSpriteStatus();
            updateDynShaderParams();
        }

        private void getSizeFromTexture()
        {
            textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            textureWidth = planeComponent.QuadModel.DiffuseMapWidth;
            refreshTextureSize = false;
        }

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

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (spriteAnimator != null)
            {
                spriteAnimator.Update(elapsedTime);
            }

            // Recreated parameters need the new quad model to be ready, so this check repeats on
            // every update until it is.
            if (recreateShaderUpdaters && planeComponent.QuadModel.IsReady)
            {
                recreateShaderUpdaters = false;
                createDynShaderParams(planeComponent);
            }

            // Nothing is sent to the shader while the quad is still loading.
            if (planeComponent.QuadModel.IsReady)
            {
                if (refreshTextureSize)
                {
                    getSizeFromTexture();
                }
                getSpriteStatus();

                updateDynShaderParams();
            }
        }

        private void getSpriteStatus()
        {
            if (spriteAnimator != null)
            {
                spriteAnimator.GetSpriteCoords(out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            }
            else
            {
                // A static sprite asks its definition directly, passing -1 as the cell index.
                spriteDef.GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            }
        }

        /// <summary>
        /// Computes size as the UV span times the texture's pixel size, then multiplies by the
        /// layer scale and MapSize. For example, UVs from 0,0 to 0.25,0.5 on a 512×256 texture give
        /// 128×128 before scaling.
        /// </summary>
        public override Vector2 GetAbsoluteDimensions()
        {
            Vector2 unscaledSize = new Vector2(
                (spriteUvCoords.Z - spriteUvCoords.X) * textureWidth,
                (spriteUvCoords.W - spriteUvCoords.Y) * textureHeight);
            return GetScaleFromLayer(Layer) * MapSize * unscaledSize;
        }

        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);
            // Activation also turns per-frame updates on or off, replacing the choice made in
            // OnInitialize.
            UpdateRequired = isActive;
        }

        public override void EditorUpdateLayer()
        {
            base.EditorUpdateLayer();

            // The plane is rebuilt for the new layer, so size and shader parameters must be
            // fetched again once its quad loads.
            destroyPlaneComponent();
            createPlaneComponent();

            recreateShaderUpdaters = true;
            refreshTextureSize = true;
        }

        public void EditorUpdateSprite()
        {
            destroySprite();
            initializeSprite();

            destroyPlaneComponent();
            createPlaneComponent();
            refreshTextureSize = true;
            recreateShaderUpdaters = true;
        }

        private void destroyPlaneComponent()
        {
            if (planeComponent != null)
            {
                Components.Remove(planeComponent);
                planeComponent.Destroy();
                planeComponent = null;
            }
        }

        private void destroySprite()
        {
            if (spriteCatalog != null)
            {
                spriteCatalog = null;
            }
            if (spriteDef != null)
            {
                spriteDef = null;
            }
            if (spriteAnimator != null)
            {
                spriteAnimator = null;
            }
        }

        public override void EditorPrepareToExport()
        {
            base.EditorPrepareToExport();
            // Takes the plane out of Components while exporting; EditorDoneExport adds it back.
            Components.Remove(planeComponent);
        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();
            Components.Add(planeComponent);
        }

        public void RuntimeUpdateSprite(Boolean notifyAnimationEnded)
        {
            destroySprite();
            initializeSprite();

            destroyPlaneComponent();
            createPlaneComponent();

            recreateShaderUpdaters = true;
            refreshTextureSize = true;
            // Reapplies UpdateRequired from the current active state, because OnInitialize is not
            // run again here.
            SetActive(Active);
            animationFinished = false;

            // Notice is requested only for animated sprites, since only an animator raises the end
            // event.
            if (notifyAnimationEnded && spriteAnimator != null)
            {
                animationFinishedRequired = true;
            }
        }

        private void spriteAnimator_AnimationFinished()
        {
            // End events that arrive before any request are ignored.
            if (animationFinishedRequired)
            {
                animationFinished = true;
                animationFinishedRequired = false;
            }
        }

        public Boolean AnimationFinished
        {
            get { return animationFinished; }
        }
    }
}
