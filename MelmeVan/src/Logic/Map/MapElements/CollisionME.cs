/*
 * A map element that builds a static collision box sized from the editor's "Collision" sprite. At
 * initialization it forces the Platform layer, measures that sprite's pixel size from its UV
 * rectangle in the "Editor" catalog, and creates the box from the element's position, size,
 * rotation and walkable flag. Editor calls copy later changes to the box, and the export calls
 * remove the box from the component list and then add it back.
 */
namespace MelmeVan.Logic.Map.MapElements
{
    using MelmeVan.Logic.Map.Components;
    using MelmeVan.Logic.Sprite;
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Tomahawk.Runtime.Logic;
    using Tomahawk.Serialization;
    using Tomahawk.Runtime.Rendering;
    using Tomahawk.Runtime.Scene;

    public class CollisionME : MapElement
    {
        /// <summary>
        /// Width and Height multiply the sprite's pixel size, not world units directly.
        /// </summary>
        [XmlElement("Width")]
        public float CollisionWidth =1f;
        [XmlElement("Height")]
        public float CollisionHeight = 1f;

        [XmlElement("Walkable")]
        public Boolean IsWalkable = true;

        /// <summary>
        /// UV rectangle of the "Collision" sprite as (left, top, right, bottom), filled by
        /// precalcTextureAndSizes.
        /// </summary>
        private Vector4 spriteUvCoords = new Vector4();
        private int textureSizeX, textureSizeY;
        private float textureSizePropX, textureSizePropY;
        private String textureName;

        StaticCollisionBoxComponent collisionComponent;
        /// <summary>
        /// Layer scale cached when the box is created; EditorUpdateCollision reuses it, so it is
        /// not recomputed afterwards.
        /// </summary>
        private float _layerScale;

        protected override void OnInitialize()
        {
            // Base initialization has already positioned the node using the loaded layer's depth;
            // Layer is then set to Platform, so the collision scale is always 0.132.
            base.OnInitialize();

            Layer = MapLayers.Platform;
            precalcTextureAndSizes();

            createCollisionBox();
        }


        private void precalcTextureAndSizes()
        {

            SpriteCatalog catalog = (parent as Map).GetSpriteCatalog("Editor");
            catalog.GetSprite("Collision").GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            // Pixel size is the texture size times the UV span; for example, a 1024-pixel-wide
            // texture with U from 0.5 to 0.5625 gives 64.
            textureSizeX = (int)(catalog.TextureSizeX * (spriteUvCoords.Z - spriteUvCoords.X));
            textureSizeY = (int)(catalog.TextureSizeY * (spriteUvCoords.W - spriteUvCoords.Y));
            textureSizePropX = catalog.TextureSizeX / textureSizeX;
            textureSizePropY = catalog.TextureSizeY / textureSizeY;
            textureName = catalog.Texture;
        }

        private void createCollisionBox()
        {

            collisionComponent = (StaticCollisionBoxComponent)XWorld.Instance.CreateObject(false, typeof(StaticCollisionBoxComponent), this, string.Empty, string.Empty);
            collisionComponent.PositionX = this.MapPosition.x;
            collisionComponent.PositionY = this.MapPosition.y;
            _layerScale = GetScaleFromLayer(Layer);
            // Worked example: scale 0.132, MapSize 1, CollisionWidth 2 and a 64-pixel sprite give
            // a width of 0.132 * 1 * 2 * 64 = 16.896.
            collisionComponent.Width = _layerScale * MapSize * CollisionWidth * textureSizeX;
            collisionComponent.Height = _layerScale * MapSize * CollisionHeight * textureSizeY;
            collisionComponent.Rotation = MapOrientation;
            collisionComponent.Walkable = IsWalkable;
            // Debug drawing data is supplied only in editor mode, so the box is drawn with the
            // sprite only while editing.
            collisionComponent.DebugPresentation = IsEditorMode;
            if (collisionComponent.DebugPresentation)
            {
                collisionComponent.DebugSpriteUvs = spriteUvCoords;
                collisionComponent.DebugTextureName = textureName;
                collisionComponent.DebugTextureSizeX = textureSizeX;
                collisionComponent.DebugTextureSizeY = textureSizeY;
                collisionComponent.DebugLayerScale = _layerScale;
            }
            

            collisionComponent.Initialize();

            AddComponent(collisionComponent);
        }

        public override Vector2 GetAbsoluteDimensions()
        {
            // Same formula as the collision box, but the layer scale is looked up again on each
            // call instead of using the cached value.
            return new Vector2(MapSize * CollisionWidth * textureSizeX * GetScaleFromLayer(Layer), MapSize * CollisionHeight * textureSizeY * GetScaleFromLayer(Layer));
        }

        public override void SetActive(bool isAcive)
        {
 	        base.SetActive(isAcive);
            // The collision box is switched together with visibility, but it follows isAcive
            // directly, even when the base method hid the element because Active is false.
            this.collisionComponent.Enable(isAcive);
        }



        public override void EditorUpdatePositioning()
        {
            base.EditorUpdatePositioning();
            this.EditorUpdateCollision();
        }

        /// <summary>
        /// Copies position, size and rotation to the box, then asks the box to refresh; the size
        /// uses the cached layer scale.
        /// </summary>
        public void EditorUpdateCollision()
        {
            this.collisionComponent.PositionX = this.MapPosition.x;
            this.collisionComponent.PositionY = this.MapPosition.y;
            
            this.collisionComponent.Width = _layerScale *MapSize* this.CollisionWidth * textureSizeX;
            this.collisionComponent.Height = _layerScale *MapSize* this.CollisionHeight * textureSizeY;

            collisionComponent.Rotation = MapOrientation;
            collisionComponent.EditorUpdateCollision();
        }

        public override void EditorPrepareToExport()
        {
            base.EditorPrepareToExport();
            // The box is removed alongside the scene and waypoint components and told to prepare,
            // so EditorDoneExport can restore it.
            if (collisionComponent != null)
            {
                this.Components.Remove(collisionComponent);
                collisionComponent.EditorPrepareExport();
            }
        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();
            if (collisionComponent != null)
            {
                this.Components.Add(collisionComponent);
                collisionComponent.EditorDoneExport();
            }
        }


    }
}
