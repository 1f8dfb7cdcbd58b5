/*
 * Shows one catalog sprite, still or animated, as a quad on the Over4 overlay layer that stays
 * hidden until SetVisibility(true) is called. Setting SpriteId, or initializing with an id already
 * stored, tears down the old sprite and plane and builds new ones from the id. Shader parameters
 * are created in OnUpdate once the plane's quad model is ready. Each later visible frame copies
 * the current sprite UVs and texture size into them. Positioning and shader updates only happen
 * while visible.
 */
using System;
using System.Collections.Generic;
using Tomahawk.Serialization;
using static Tomahawk.Runtime.Resources.ResourceManager;
using Tomahawk.Runtime.Logic;
using Microsoft.Xna.Framework;
using MelmeVan.Logic.Sprite;
using Tomahawk.Runtime.Rendering;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;

namespace MelmeVan.Logic.Map.MapElements
{
	public class StencilME : MapElement
	{
		/// <summary>
		/// Catalog name and sprite name joined by a dot; while null, no sprite or plane is built.
		/// </summary>
		private String spriteId;
        Map parentMap;

        int textureHeight = -1, textureWidth = -1;
        Vector4 spriteUvCoords = new Vector4();
        XMaterialPlaneComponent planeComponent;
        SpriteCatalog spriteCatalog;
        SpriteAnimator spriteAnimator;
        SpriteDefinition spriteDef;
        /// <summary>
        /// Decides whether OnUpdate positions and refreshes the plane; it is stored even when no
        /// plane exists yet.
        /// </summary>
        bool visibility;
        /// <summary>
        /// Set after each rebuild so the next ready frame re-reads the texture size and registers
        /// shader parameters on the new plane.
        /// </summary>
        bool refreshTextureSize;

        IntShaderParam dynParam_SizeX;
        IntShaderParam dynParam_SizeY;
        Vector4ShaderParam dynParam_SpriteUvs;

		#region XContanier methods

		/// <summary>
		/// Visibility starts off, and an id set before initialization gets its sprite and plane
		/// built here.
		/// </summary>
		protected override void OnInitialize()
		{
			base.OnInitialize();
			UpdateRequired = true;
            parentMap = (Map)parent;
            visibility = false;
            if (spriteId != null)
                EditorUpdateSprite();
		}

        private void createPlaneComponent()
        {
            planeComponent = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
            
            planeComponent.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
            planeComponent.ResourcePool = ResourcePool.Game;
            // The plane always draws on Over4, but its scale still comes from the element's own
            // Layer.
            planeComponent.Layer = Tomahawk.Runtime.Rendering.RenderManager.Layers.Over4;
            planeComponent.Material.DiffuseMapName = spriteCatalog.Texture;
            
            planeComponent.Initialize();

            AddComponent(planeComponent);

            // Set scale factor
            Single sc = GetScaleFromLayer(Layer);
            planeComponent.SceneNode.Scale = new Vector3(sc);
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

        /// <summary>
        /// Hides the plane before play starts, so the stencil appears only when SetVisibility(true)
        /// is called.
        /// </summary>
        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            SetVisibility(false);
        }

		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

            if (visibility == true)
            {
                ApplyMapPositioning();

                if (planeComponent != null)
                {
                    // Shader parameters can only be added once the quad model is ready. Creation
                    // therefore waits for the first visible ready frame after a rebuild and
                    // happens once per plane, because getSizeFromTexture clears the flag.
                    if (refreshTextureSize == true && planeComponent.QuadModel.IsReady == true)
                    {
                        getSizeFromTexture();
                        createDynShaderParams(planeComponent);

                        getSizeFromTexture();
                    }

                    if (planeComponent.QuadModel.IsReady == true)
                    {
                        getSpriteStatus();
                        updateDynShaderParams();
                    }
                }
            }
		}

        /// <summary>
        /// Rebuilds the sprite and plane from SpriteId. Before initialization the setter only
        /// stores the id, and OnInitialize builds them from it.
        /// </summary>
        public void EditorUpdateSprite()
        {
            // The old sprite and plane are dropped first, and the sprite is rebuilt before the new
            // plane because createPlaneComponent takes its texture from the new catalog.
            if (Initialized)
            {
                destroySprite();
                destroyPlaneComponent();
                initializeSprite();

                createPlaneComponent();
                refreshTextureSize = true;
            }
        }

        /// <summary>
        /// The flag is kept even with no plane, so OnUpdate still honours it.
        /// </summary>
        public void SetVisibility(Boolean visible)
        {
            visibility = visible;
            if (planeComponent != null)
            {
                planeComponent.SetVisible(visible, true);
            }
        }

		#endregion

		#region Public methods

		public String SpriteId
		{
			get { return spriteId; }
			set {
                spriteId = value;
                EditorUpdateSprite();
            }
		}
        		
		/// <summary>
		/// Releases the plane through destroyPlaneComponent when the element is destroyed.
		/// </summary>
		public override void OnBeforeDestroy ()
		{
			base.OnBeforeDestroy();
            destroyPlaneComponent();
		}

		#endregion

		#region Private methods

        private void getSizeFromTexture()
        {
            textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            textureWidth = planeComponent.QuadModel.DiffuseMapWidth;
            refreshTextureSize = false;
        }

        private void initializeSprite()
        {
            string[] spriteDefStrings;
            spriteDefStrings = spriteId.Split('.');

            spriteCatalog = parentMap.GetSpriteCatalog(spriteDefStrings[0]);

            spriteDef = spriteCatalog.GetSprite(spriteDefStrings[1]);

            if (spriteDef as AnimSpriteDefinition != null)
            {
                spriteAnimator = new SpriteAnimator((AnimSpriteDefinition)spriteDef);
                spriteAnimator.Initialize();
            }
        }

        /// <summary>
        /// Only clears references; the catalog and definition came from the parent map and are not
        /// destroyed here.
        /// </summary>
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
        /// Detaches the plane from Components before destroying it, then nulls the field so
        /// repeated calls and the null checks in OnUpdate and SetVisibility treat it as absent.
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

		#endregion
	}
}
