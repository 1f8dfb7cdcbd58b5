/*
 * A map element that shows and hides itself together with a walkable static collision box, sized
 * from the "Collision" sprite of the parent Map's "Editor" catalog. Initialization measures that
 * sprite, builds the box as a component and enters StartUp; delayOnoms then cycles StartUp →
 * Visible ↔ Invisible on timers. Outside editor mode each update compares the map's frequency
 * level with this element's to decide visibility, keeps the collider enabled in step with the
 * visible scene node, and switches walkability from the player's position. SetActive lets scene
 * management force it hidden, which overrides the timed cycle.
 */
using System.Collections.Generic;
using Tomahawk.Runtime.Logic;
using Tomahawk.Serialization;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.Map.Components;
using Tomahawk.Runtime;
using MelmeVan.Logic.Pawns;

namespace MelmeVan.Logic.Map.MapElements
{
    public class OnomatopeiaME : ScenaryME
    {
        public enum OnomatopeiaStates
        {
            StartUp,
            Visible,
            Invisible,
        }

        /// <summary>
        /// Width and Height are multipliers on the collision sprite's pixel size; the box is
        /// further scaled by MapSize and the layer scale.
        /// </summary>
        [XmlElement("Width")]
        public float CollisionWidth = 1f;

        [XmlElement("Height")]
        public float CollisionHeight = 1f;

        [XmlElement("Delayable")]
        public bool IsDelayable;

        /// <summary>
        /// Both durations, like StartupDelay, are counted down by delayOnoms in the units of
        /// OnUpdate's elapsedTime, so they only take effect for delayable elements.
        /// </summary>
        [XmlElement("VisibleDuration")]
        public float VisibleDuration = 5f;

        [XmlElement("InvisibleDuration")]
        public float InvisibleDuration = 3f;

        [XmlElement("StartupDelay")]
        public float StartupDelay;

        /// <summary>
        /// Compared with the map's FrecuencyLevel in OnUpdate: the element takes part only while
        /// the map's level is at least this value, otherwise it is hidden.
        /// </summary>
        [XmlElement("Frecuency")]
        public int FrecuencyLevel;

		//If onom is activated by an scriptcommmand, it overrides other functionatily (frequency etc)
		private bool activeBySceneManagement = true;

        private MapElement.MapLayers collisionLayer;
        /// <summary>
        /// UV rectangle of the "Collision" sprite; X,Y and Z,W are opposite corners, since sizes
        /// are taken as Z−X and W−Y.
        /// </summary>
        Vector4 spriteUvCoords = new Vector4();
        int textureSizeX;
        int textureSizeY;
        float textureSizePropX;
        float textureSizePropY;
        string textureName;

        private Map currentMap;
        private PlayerPawn currentPlayer;
        private StaticCollisionBoxComponent collisionComponent;
        /// <summary>
        /// Cached in createCollisionBox and reused by EditorUpdateCollision.
        /// </summary>
        private float _layerScale;

        private OnomatopeiaStates currentOnomatopeiaState;

        /// <summary>
        /// Counts down in delayOnoms; each state change reloads it with that state's full duration.
        /// </summary>
        private float changeStateTimeLeft;



        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.UpdateRequired = true;
            this.PausableObject = false;
            this.collisionLayer = MapLayers.Platform;
            // Must come before createCollisionBox, whose box size uses textureSizeX and
            // textureSizeY.
            precalcTextureAndSizes();
            createCollisionBox();
            changeOnomatopeiaState(OnomatopeiaStates.StartUp);

            // Looked up by object name; OnUpdate reads its FrecuencyLevel every frame outside
            // editor mode.
            currentMap = (Map)XWorld.Instance.GetObject("Map");
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();
            // Taken from the first controller's pawn; used by OnUpdate for the walkability test.
            currentPlayer = XWorld.Instance.GetControllers()[0].ControlledPawn as PlayerPawn;
        }
        

        private void precalcTextureAndSizes()
        {
            // Requires the parent to be a Map holding an "Editor" sprite catalog.
            SpriteCatalog catalog = (parent as Map).GetSpriteCatalog("Editor");


            catalog.GetSprite("Collision").GetSpriteCoords(-1,
                out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            // Example: a 1024-pixel-wide texture with UVs X=0.25, Z=0.375 gives (int)(1024 ×
            // 0.125) = 128 pixels, and textureSizePropX = 1024 / 128 = 8.
            textureSizeX = (int)(catalog.TextureSizeX * (spriteUvCoords.Z - spriteUvCoords.X));
               textureSizeY = (int)(catalog.TextureSizeY * (spriteUvCoords.W - spriteUvCoords.Y));
                textureSizePropX = (catalog.TextureSizeX / textureSizeX);
                textureSizePropY = (catalog.TextureSizeY / textureSizeY);

                textureName = catalog.Texture;
        }


        private void createCollisionBox()
        {
            collisionComponent = (StaticCollisionBoxComponent)XWorld.Instance.CreateObject(false,
                typeof(StaticCollisionBoxComponent), this, "", "");

            

            collisionComponent.PositionX = MapPosition.x;
            collisionComponent.PositionY = MapPosition.y;
            _layerScale = GetScaleFromLayer(Layer);
            // Example: layer scale 1, MapSize 2, CollisionWidth 1.5 and textureSizeX 128 give a
            // width of 384.
            collisionComponent.Width = _layerScale * this.MapSize * this.CollisionWidth * this.textureSizeX;
            collisionComponent.Height = _layerScale * this.MapSize * this.CollisionHeight * this.textureSizeY;
            // Starts walkable; OnUpdate later switches this from the player's position.
            collisionComponent.Walkable = true;
            collisionComponent.Rotation = 0f;

            // The debug drawing data is only filled in editor mode, reusing the collision sprite's
            // UVs and texture.
            collisionComponent.DebugPresentation = IsEditorMode;
            if (collisionComponent.DebugPresentation)
            {
                collisionComponent.DebugSpriteUvs = this.spriteUvCoords;
                collisionComponent.DebugTextureName = this.textureName;
                collisionComponent.DebugTextureSizeX = this.textureSizeX;
                collisionComponent.DebugTextureSizeY = this.textureSizeY;
                collisionComponent.DebugLayerScale = this._layerScale;
            }

            // Initialized before being attached as a component.
            collisionComponent.Initialize();
            AddComponent(collisionComponent);
        }



        public override Vector2 GetAbsoluteDimensions()
        {
            // Same formula as the collision box size, but it recomputes the layer scale instead of
            // using _layerScale.
            return new Vector2(MapSize * CollisionWidth * textureSizeX * GetScaleFromLayer(Layer),
                MapSize * CollisionHeight * textureSizeY * GetScaleFromLayer(Layer));
        }

        public override void EditorUpdatePositioning()
        {
            base.EditorUpdatePositioning();
            EditorUpdateCollision();
        }

        /// <summary>
        /// Resyncs the box position and size after the element is moved or resized in the editor.
        /// </summary>
        public void EditorUpdateCollision()
        {
            collisionComponent.PositionX = this.MapPosition.x;
            collisionComponent.PositionY = this.MapPosition.y;
            collisionComponent.Width = _layerScale * this.MapSize * this.CollisionWidth * this.textureSizeX;
            collisionComponent.Height = _layerScale * this.MapSize * this.CollisionHeight * this.textureSizeY;
            collisionComponent.EditorUpdateCollision();
            collisionComponent.Rotation = 0f;
        }

        public override void EditorPrepareToExport()
        {
            base.EditorPrepareToExport();
            if (collisionComponent != null)
            {

                // The box stays out of Components until EditorDoneExport adds it back, so the two
                // calls must be made as a pair.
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
        

        public void EditorResetState()
        {
            // Restarts the cycle from StartUp, hidden, with the full StartupDelay.
            changeOnomatopeiaState(OnomatopeiaStates.StartUp);
        }




        /// <summary>
        /// Entering a state loads its timer and visibility; StartUp and Invisible hide, Visible
        /// shows.
        /// </summary>
        private void changeOnomatopeiaState(OnomatopeiaStates newState)
        {
            currentOnomatopeiaState = newState;

            switch (newState)
            {
                case OnomatopeiaStates.StartUp:
                    changeStateTimeLeft = StartupDelay;
                    SetOnomatopeiaVisible(false);
                    break;
                case OnomatopeiaStates.Invisible:
                    changeStateTimeLeft = InvisibleDuration;
                    SetOnomatopeiaVisible(false);
                    break;
                case OnomatopeiaStates.Visible:
                    changeStateTimeLeft = VisibleDuration;
                    SetOnomatopeiaVisible(true);
                    break;
            }
        }


        private void SetOnomatopeiaVisible(bool visible)
        {
            // Showing is blocked while scene management has deactivated the element; hiding always
            // applies.
            if (visible)
            {
                if (activeBySceneManagement)
                {
                    SceneComponent.SetVisible(true, true);
                }
            }
            else
            {
                SceneComponent.SetVisible(false, true);
            }
        }


        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // In editor mode only delayable elements animate; the frequency, collider and
            // walkability logic below runs only outside editor mode.
            if (IsDelayable && IsEditorMode)
            {
                delayOnoms(elapsedTime);
            }

            if (!IsEditorMode)
            {
				//Si el nivel de frecuencia de los onoms es mayor que el que tiene el mapa, se activan/desactivan
                if (currentMap.FrecuencyLevel >= FrecuencyLevel)
                {
                    // Delayable elements follow the timed cycle; others are asked to show on every
                    // frame, which still respects activeBySceneManagement.
                    if (IsDelayable)
                    {
                        delayOnoms(elapsedTime);
                    }
                    else
                    {
                        SetOnomatopeiaVisible(true);
                    }
                }
				//Si el nivel de frecuencia del mapa es menor, este onom se esconde
                else
                {
                    SetOnomatopeiaVisible(false);
                }
				
				//Si el onom es visible, también lo es su collider... y viceversa
                if (SceneComponent.SceneNode.Visible && !collisionComponent.Enabled)
                {
					//Pero si está justo detrás del player, no se lo enciende: se espera a que el player se aleje un poco por detrás antes de encenderle el collider.
					if (!collisionComponent.CheckPlayerProximity()){
					collisionComponent.Enable(true);
					}
                }
                else if(!SceneComponent.SceneNode.Visible && collisionComponent.Enabled)
                {
                    // A hidden element also loses its collider.
                    collisionComponent.Enable(false);
                }


                // Walkability uses two thresholds on the player's y: above playerBehindY it turns
                // walkable, at or below playerBackY it turns solid, and between them it keeps its
                // last value.
                if (SceneComponent.SceneNode.Visible && collisionComponent.Enabled && currentPlayer.CollisionComponent != null)
                {
                    float playerBehindY = currentPlayer.MapPosition.y - (currentPlayer.CollisionComponent.Height * 0.99f / 2);
                    float playerBackY = currentPlayer.MapPosition.y - (currentPlayer.CollisionComponent.Height * 0.9f / 2);
                    
                    float onomBottomY = MapPosition.y + (collisionComponent.Height / 2);

                    // Example: player y 10 with collision height 2 gives playerBehindY 9.01 and
                    // playerBackY 9.1; an onom at y 8 with height 2 has bottom 9, so 9.01 > 9
                    // makes it walkable.
                    if (playerBehindY > onomBottomY)
                    {
                        collisionComponent.Walkable = true;
                    }
                    else if (playerBackY <= onomBottomY)
                    {
                        collisionComponent.Walkable = false;
                    }
                }
            }
        }




        /// <summary>
        /// Switches only when the timer goes below zero, so a step that lands exactly on zero waits
        /// one more update; any overshoot is dropped because the next state starts from its full
        /// duration.
        /// </summary>
        private void delayOnoms(float elapsedTime)
        {
            changeStateTimeLeft -= elapsedTime;

            if (changeStateTimeLeft < 0)
            {
                switch (currentOnomatopeiaState)
                {
                    case OnomatopeiaStates.StartUp:
                        // With StartupDelay 0 the first update with positive elapsedTime already
                        // goes to Visible.
                        changeOnomatopeiaState(OnomatopeiaStates.Visible);
                        break;
                    case OnomatopeiaStates.Invisible:
                        changeOnomatopeiaState(OnomatopeiaStates.Visible);
                        break;
                    case OnomatopeiaStates.Visible:
                        changeOnomatopeiaState(OnomatopeiaStates.Invisible);
                        break;
                }
            }
        }


        /// <summary>
        /// Deactivating hides the element, disables the collider and stops updates; reactivating
        /// shows it again only if the cycle is currently in Visible, and updates resume.
        /// </summary>
        public override void SetActive(bool isActive)
        {
            activeBySceneManagement = isActive;
            if (!activeBySceneManagement)
            {
                SetOnomatopeiaVisible(false);
                collisionComponent.Enable(false);
            }
            else if (this.currentOnomatopeiaState == OnomatopeiaStates.Visible)
            {
                SetOnomatopeiaVisible(true);
            }

            this.UpdateRequired = isActive;
        }

        /// <summary>
        /// Reports only the scene management flag, not the current visibility.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return activeBySceneManagement;
            }
        }
    }
}
