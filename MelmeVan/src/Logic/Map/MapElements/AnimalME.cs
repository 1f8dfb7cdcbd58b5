/*
 * Places a sprite from the parent map's sprite catalog on a material plane and drives it with a
 * child AutoSpriteAnimator. On every update, once the quad model is ready, it reads the sprite's
 * current UV rectangle, either from a SpriteAnimator for animated definitions or from the static
 * definition. It then pushes that rectangle and the texture size into per-quad shader parameters.
 * The editor hooks rebuild the sprite and plane and set refreshTextureSize, so the next ready
 * update reads the new texture's dimensions again. Export detaches the plane and animator from
 * Components, and EditorDoneExport puts them back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;

using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Rendering;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;
using Tomahawk.Runtime.Resources;
using Tomahawk.Serialization.SerialBoost;

using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.Map.Components;

namespace MelmeVan.Logic.Map.MapElements
{
    public class AnimalME : MapElement
    {
        /// <summary>
        /// Expected in the form "catalog.sprite": for example, "Farm.Cow" looks up catalog "Farm"
        /// and the sprite "Cow" inside it. A value without a dot makes nameSplit[1] throw.
        /// </summary>
        [XmlElement("Sprite")]public string SpriteId = "";

        [XmlElement("Animation")]public string Animation = "";

        [XmlElement("Effect")]public string Effect = "";

        /// <summary>
        /// Copied to the AutoSpriteAnimator in OnInitialize and again by
        /// EditorUpdateAutoSpriteAnimator.
        /// </summary>
        [XmlElement("WalkingSpeed")]public float WalkingSpeed;

        [XmlElement("RunningSpeed")]public float RunningSpeed;


        /// <summary>
        /// The cast in OnInitialize throws if the parent is not a Map.
        /// </summary>
        private Map parentMap;

        private XMaterialPlaneComponent planeComponent;

        private SpriteCatalog spriteCatalog = null;
        private SpriteAnimator spriteAnimator = null;
        private SpriteDefinition spriteDef = null;
        private AutoSpriteAnimator autoSpriteAnimator = null;

        /// <summary>
        /// Set whenever the plane is rebuilt, so the next ready update reads the new texture's
        /// dimensions instead of keeping the old ones.
        /// </summary>
        private bool refreshTextureSize;

        /// <summary>
        /// The sprite must be initialized before the plane is created, because the plane's diffuse
        /// map comes from spriteCatalog.Texture.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            UpdateRequired = true;

            parentMap = (Map)parent;

            autoSpriteAnimator = (AutoSpriteAnimator)XWorld.Instance.CreateObject(false, typeof(AutoSpriteAnimator), this, "", "");
            autoSpriteAnimator.WalkingSpeed = WalkingSpeed;
            autoSpriteAnimator.RunningSpeed = RunningSpeed;

            autoSpriteAnimator.Initialize();

            initializeSprite();

            createPlaneComponent();
        }

        private void initializeSprite()
        {
            string[] nameSplit = SpriteId.Split('.');
            spriteCatalog = parentMap.GetSpriteCatalog(nameSplit[0]);
            spriteDef = spriteCatalog.GetSprite(nameSplit[1]);

            // Only animated definitions get a SpriteAnimator; otherwise getSpriteStatus reads
            // fixed coordinates from spriteDef.
            AnimSpriteDefinition animSpriteDef = spriteDef as AnimSpriteDefinition;
            if (animSpriteDef != null)
            {
                spriteAnimator = new SpriteAnimator(animSpriteDef);
                spriteAnimator.Initialize();
            }
        }

        private void createPlaneComponent()
        {
            planeComponent = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
            planeComponent.Material.MaterialName = @"Map_Material@MelmeVan.Content\Materials\Game";
            planeComponent.Material.DiffuseMapName = spriteCatalog.Texture;
            planeComponent.Layer = getRenderLayerFromLayer();
            planeComponent.ResourcePool = ResourceManager.ResourcePool.Dynamic;

            planeComponent.Initialize();

            AddComponent(planeComponent);

            // The plane is scaled uniformly by its layer's scale, the same factor
            // GetAbsoluteDimensions applies.
            float scale = GetScaleFromLayer(Layer);
            planeComponent.SceneNode.Scale = new Vector3(scale, scale, scale);
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            getSizeFromTexture();
            createDynShaderParams(planeComponent);
            if (refreshTextureSize)
            {
                getSizeFromTexture();
            }
            getSpriteStatus();
            updateDynShaderParams();
        }

        /// <summary>
        /// The texture dimensions and shader parameters are only touched once the quad model
        /// reports ready.
        /// </summary>
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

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

        /// <summary>
        /// Stay at -1 until getSizeFromTexture first reads the plane's diffuse map.
        /// </summary>
        private int textureHeight = -1;
        private int textureWidth = -1;
        private Vector4 spriteUvCoords = new Vector4();

        private void getSizeFromTexture()
        {
            textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            textureWidth = planeComponent.QuadModel.DiffuseMapWidth;
            refreshTextureSize = false;
        }

        /// <summary>
        /// The UV span times the texture's pixel size gives the sprite's pixel size. For example, X
        /// 0.25 and Z 0.5 on a 256-wide texture give 64 pixels, which is then scaled by the layer
        /// scale and MapSize.
        /// </summary>
        public override Vector2 GetAbsoluteDimensions()
        {
            Vector2 spriteDimensions = new Vector2((spriteUvCoords.Z - spriteUvCoords.X) * textureWidth, (spriteUvCoords.W - spriteUvCoords.Y) * textureHeight);
            return GetScaleFromLayer(Layer) * MapSize * spriteDimensions;
        }

        private void getSpriteStatus()
        {
            if (spriteAnimator != null)
            {
                spriteAnimator.GetSpriteCoords(out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            }
            else
            {
                // Static definitions receive -1 as the cell index.
                spriteDef.GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            }
        }

        /// <summary>
        /// Switches per-frame updates for this element and its auto animator together.
        /// </summary>
        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);

            UpdateRequired = isActive;
            autoSpriteAnimator.UpdateRequired = isActive;
        }

        /// <summary>
        /// Layer and scale are fixed when the plane is created, so a layer change rebuilds the
        /// plane and its shader parameters.
        /// </summary>
        public override void EditorUpdateLayer()
        {
            base.EditorUpdateLayer();
            destroyPlaneComponent();
            createPlaneComponent();
            createDynShaderParams(planeComponent);
            refreshTextureSize = true;
        }

        /// <summary>
        /// The sprite is reloaded before the plane is rebuilt, so the new plane picks up the new
        /// catalog's texture.
        /// </summary>
        public void EditorUpdateSprite()
        {
            destroySprite();
            initializeSprite();
            destroyPlaneComponent();
            createPlaneComponent();
            createDynShaderParams(planeComponent);
            refreshTextureSize = true;
        }

        public void EditorUpdateAutoSpriteAnimator()
        {
            if (autoSpriteAnimator != null)
            {
                autoSpriteAnimator.RunningSpeed = RunningSpeed;
                autoSpriteAnimator.WalkingSpeed = WalkingSpeed;
            }
        }

        /// <summary>
        /// Removed from Components before it is destroyed, so the element no longer holds a
        /// destroyed component.
        /// </summary>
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

        /// <summary>
        /// Detaches the plane and the animator for the duration of the export; EditorDoneExport
        /// must follow to add them back.
        /// </summary>
        public override void EditorPrepareToExport()
        {
            base.EditorPrepareToExport();
            Components.Remove(planeComponent);
            if (autoSpriteAnimator != null)
            {
                Components.Remove(autoSpriteAnimator);
            }
        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();
            Components.Add(planeComponent);
            if (autoSpriteAnimator != null)
            {
                Components.Add(autoSpriteAnimator);    
            }
        }

        /// <summary>
        /// Null when the sprite uses a static definition.
        /// </summary>
        public AnimSpriteDefinition SpriteDefinition
        {
            get
            {
                return spriteDef as AnimSpriteDefinition;
            }
        }

        public SpriteAnimator SpriteAnimator
        {
            get
            {
                return spriteAnimator;
            }
        }

        private IntShaderParam dynParam_SizeX;
        private IntShaderParam dynParam_SizeY;
        private Vector4ShaderParam dynParam_SpriteUvs;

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
    }
}
