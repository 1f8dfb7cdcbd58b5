/*
 * Map objects loaded from XML are placed in the scene from their serialized position, size,
 * rotation and layer, and each layer maps to a depth, a size factor and a render layer. During
 * initialization the element is positioned, and a waypoint component is created if a start
 * waypoint is named. Editor calls can reposition the element, show or hide it by layer, type and
 * screen area, and remove and restore its components around an export. The editor and runtime
 * paths both create, attach or destroy that waypoint component as the waypoint name changes,
 * keeping at most one in the private field.
 */
namespace MelmeVan.Logic.Map
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Tomahawk.Runtime.Logic;
    using Tomahawk.Runtime.Rendering;
    using MelmeVan.Logic.Map.Components;

    public class MapElement : XActor
    {

        #region MapElement atributes
        /// <summary>
        /// The public fields below are read from XML elements of the same names; defaults apply
        /// when an element is missing.
        /// </summary>
        [XmlElement("ID")]
        public string ID;
        [XmlElement("Layer")]
        public MapLayers Layer = MapLayers.Platform;
        [XmlElement("MapSize")]
        public float MapSize = 1f;
        [XmlElement("MapOrientation")]
        public float MapOrientation;
        [XmlElement("MapPosition")]
        public PositionStruct MapPosition;
        [XmlElement("InitialWayPoint")]
        public string InitialWayPoint;
        [XmlElement("Active")]
        public Boolean Active;
        #endregion
        #region EnumComponent
        public enum MapLayers
        {
            /// <summary>
            /// The numeric order runs from back to front; the three helper methods below switch on
            /// these values.
            /// </summary>
            AbsoluteBackground = 0,
            Background3 = 1,
            Background2 = 2,
            Background1 = 3,
            BackPlatform = 4,
            Platform = 5,
            ForePlatform = 6,
            Foreground1 = 7,
            Foreground2 = 8,
            Foreground3 = 9,
            /// <summary>
            /// No helper below has a case for TOP_MAP_LAYER, so each falls back to its default:
            /// depth 0, scale 1 and render layer Background1.
            /// </summary>
            TOP_MAP_LAYER = 10,
        }
        #endregion
        #region PositionStruct
        public struct PositionStruct
        {
            [XmlAttribute("x")]
            public float x;
            [XmlAttribute("y")]
            public float y;
        }
        #endregion
        /// <summary>
        /// Holds at most one waypoint component; it is null until a non-empty InitialWayPoint
        /// causes one to be created, and null again after the editor or runtime path clears it.
        /// </summary>
        private WayPointComponent wayPointComponent;

        /// <summary>
        /// Positioning runs after base initialization, which suggests the scene component must
        /// already exist; a waypoint component is built only for a non-empty InitialWayPoint.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            //Position element in map.
            ApplyMapPositioning();

            if (InitialWayPoint != null && InitialWayPoint != "")
            {
                this.createWayPointComponent();
                this.wayPointComponent.SetInitialWayPoint(InitialWayPoint);
            }
        }

        /// <summary>
        /// Obtener la Z según la capa donde se situe la ME
        /// </summary>
        public float GetZfromLayer()
        {
            // The starting 0 is also what TOP_MAP_LAYER and any unlisted value return, the same
            // depth as Platform.
            float layerScale = 0f;
            // Background layers get negative Z and foreground layers positive Z, with BackPlatform
            // and ForePlatform only 0.25 either side of Platform; for example, Background2 places
            // the node at Z = -30.
            switch (Layer)
            {
                case MapLayers.AbsoluteBackground:
                    layerScale = -500f;
                    break;
                case MapLayers.Background3:
                    layerScale = -50f;
                    break;
                case MapLayers.Background2:
                    layerScale = -30f;
                    break;
                case MapLayers.Background1:
                    layerScale = -10f;
                    break;
                case MapLayers.BackPlatform:
                    layerScale = -0.25f;
                    break;
                case MapLayers.Platform:
                    layerScale = 0f;
                    break;
                case MapLayers.ForePlatform:
                    layerScale = 0.25f;
                    break;
                case MapLayers.Foreground1:
                    layerScale = 10f;
                    break;
                case MapLayers.Foreground2:
                    layerScale = 20f;
                    break;
                case MapLayers.Foreground3:
                    layerScale = 30f;
                    break;
            }
            return layerScale;
        }

        /// <summary>
        /// Obtener la escala según la capa donde se situa
        /// </summary>

        public float GetScaleFromLayer( MapLayers layer)
        {
            // This takes the layer as an argument instead of reading the Layer field, so callers
            // can ask for any layer; TOP_MAP_LAYER and unlisted values give 1.
            float layerScale = 1f;
            switch (layer)
            {
                // Apart from AbsoluteBackground (0.57), the factor falls steadily from Background3
                // (0.175) to Foreground3 (0.105); CollisionME multiplies it by texture pixel
                // counts to get world sizes.
                case MapLayers.AbsoluteBackground:
                    layerScale = 0.57f;
                    break;
                case MapLayers.Background3:
                    layerScale = 0.175f;
                    break;
                case MapLayers.Background2:
                    layerScale = 0.158f;
                    break;
                case MapLayers.Background1:
                    layerScale = 0.14f ;
                    break;
                case MapLayers.BackPlatform:
                    layerScale = 0.133f;
                    break;
                case MapLayers.Platform:
                    layerScale = 0.132f;
                    break;
                case MapLayers.ForePlatform:
                    layerScale = 0.131f;
                    break;
                case MapLayers.Foreground1:
                    layerScale = 0.123f;
                    break;
                case MapLayers.Foreground2:
                    layerScale = 0.1145f;
                    break;
                case MapLayers.Foreground3:
                    layerScale = 0.105f;
                    break;
            }
            
            return layerScale;
        }

        protected RenderManager.Layers getRenderLayerFromLayer()
        {
            // Background1 is the fallback, so TOP_MAP_LAYER ends up on the Background1 render
            // layer.
            RenderManager.Layers render = RenderManager.Layers.Background1;
            switch (Layer)
            {
                case MapLayers.AbsoluteBackground:
                    render = RenderManager.Layers.BackgroundAbsolute;
                    break;
                case MapLayers.Background3:
                    render = RenderManager.Layers.Background3;
                    break;
                case MapLayers.Background2:
                    render = RenderManager.Layers.Background2;
                    break;
                case MapLayers.Background1:
                    render = RenderManager.Layers.Background1;
                    break;
                case MapLayers.BackPlatform:
                    render = RenderManager.Layers.BackPlatform;
                    break;
                case MapLayers.Platform:
                    render = RenderManager.Layers.Platform;
                    break;
                case MapLayers.ForePlatform:
                    render = RenderManager.Layers.ForePlatform;
                    break;
                case MapLayers.Foreground1:
                    render = RenderManager.Layers.Foreground1;
                    break;
                case MapLayers.Foreground2:
                    render = RenderManager.Layers.Foreground2;
                    break;
                case MapLayers.Foreground3:
                    render = RenderManager.Layers.Foreground3;
                    break;
            }
            return render;
        }

        /// <summary>
        /// Size is applied on all three axes equally, X and Y come straight from MapPosition and Z
        /// comes from the layer; the rotation turns about the Z axis by MapOrientation, read as
        /// radians.
        /// </summary>
        public void ApplyMapPositioning()
        {
            //Set scene node posiyionin
            this.SceneComponent.SceneNode.Scale = new Vector3(this.MapSize);
            this.SceneComponent.SceneNode.Position = new Vector3(MapPosition.x, MapPosition.y, GetZfromLayer());
            this.SceneComponent.SceneNode.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, this.MapOrientation);
        }

        /// <summary>
        /// The base element reports zero size, so the SCREEN test treats it as a point at
        /// MapPosition; subclasses override this to give their real extent.
        /// </summary>
        public virtual Vector2 GetAbsoluteDimensions()
        {
            return Vector2.Zero;
        }



        /// <summary>
        /// When the serialized Active flag is false, the element is hidden whatever isActive says,
        /// unless the map is in editor mode, where isActive always applies.
        /// </summary>
        public virtual void SetActive(bool isActive)
        {
            if (this.Active || this.IsEditorMode)
            {
                SceneComponent.SetVisible(isActive, true);
            }
            else
                SceneComponent.SetVisible(false, true);
        }

        /// <summary>
        /// Reports the scene node's visibility, which SetActive drives, not the serialized Active
        /// field.
        /// </summary>
        public virtual bool IsActive
        {
            get { return this.SceneComponent.SceneNode.Visible; }
        }


        public bool IsEditorMode
        {
            // Casts parent to Map; if the parent is not a Map, the cast gives null and reading
            // PlayMode throws.
            get { return ((parent as Map).PlayMode == MelmeVan.Logic.Map.Map.MapPlayMode.Editor); }
        }

        protected virtual Boolean editorTestVisibility(MapLayers[] layers, Type[] types, Vector2 location, string extraparam)
        {
            // With layers null the result stays false, and the later checks can only keep it
            // false, so a null layer list hides every element.
            Boolean result = false;
            if (layers != null)
            {
                result = layers.Contains(this.Layer);
            }

            // A null types array means no type filter; otherwise the match is on the exact runtime
            // type, so subclasses of a listed type do not match.
            if (types != null)
            {
                if (result)
                    result = types.Contains(this.GetType());
            }

            // SCREEN narrows the result further: the element must overlap a viewport-sized box
            // centered on location.
            if (extraparam == "SCREEN")
            {
                if (result)
                {
                    Vector2 bottomRightElement = GetAbsoluteDimensions();
                    Int32 widthScreen, heightScreen;
                    // The half sizes make the box one full viewport wide and high; for example, a
                    // 1280x720 viewport with location (100, 0) spans X from -540 to 740 and Y from
                    // -360 to 360.
                    widthScreen = Tomahawk.Runtime.Engine.Instance.GraphicsDevice.Viewport.Width / 2;
                    heightScreen = Tomahawk.Runtime.Engine.Instance.GraphicsDevice.Viewport.Height / 2;

                    BoundingBox bb = new BoundingBox(new Vector3(location.X - widthScreen, location.Y - heightScreen, 0f), new Vector3(location.X + widthScreen, location.Y + heightScreen, 0f));
                    // The element's box is centered on MapPosition and uses the size from
                    // GetAbsoluteDimensions, with both boxes flat at Z = 0.
                    BoundingBox MeBB = new BoundingBox(new Vector3(this.MapPosition.x - bottomRightElement.X / 2, this.MapPosition.y - bottomRightElement.Y / 2, 0f), new Vector3(this.MapPosition.x + bottomRightElement.X / 2, this.MapPosition.y + bottomRightElement.Y / 2, 0f));

                    bb.Contains(MeBB);
                    // Both Intersects and Contains count as visible, so an element only partly on
                    // screen is still shown.
                    if (bb.Contains(MeBB) != ContainmentType.Disjoint)
                    {
                        result = true;
                    }
                    else
                        result = false;
                }
            }

            return result;
        }
        /// <summary>
        /// Editor setvisibility
        /// </summary>
        public void EditorSetVisibility(MapLayers[] layers, Type[] types, Vector2 location, string extraParams)
        {
            // The result goes through SetActive, so elements whose Active flag is false stay
            // hidden only outside editor mode.
            SetActive(editorTestVisibility(layers, types, location, extraParams));
        }

        public virtual void EditorUpdatePositioning()
        {
            ApplyMapPositioning();
        }

        public virtual void EditorUpdateLayer()
        {
            ApplyMapPositioning();
        }
        /// <summary>
        /// Removes the scene and waypoint components from the list before export; EditorDoneExport
        /// must follow to add them back.
        /// </summary>
        public virtual void EditorPrepareToExport()
        {
            this.Components.Remove(SceneComponent);
            if( wayPointComponent != null)
                this.Components.Remove(wayPointComponent);
        }

        public virtual void EditorDoneExport()
        {
            this.Components.Add(SceneComponent);
            if(wayPointComponent != null)
                 this.Components.Add(wayPointComponent);
        }

        /// <summary>
        /// Keeps the waypoint component in step with InitialWayPoint: a non-empty name creates and
        /// attaches the component once and updates its start point each call, and an empty name
        /// detaches it, destroys it and clears the field.
        /// </summary>
        public void EditorUpdateWayPointController()
        {
            if (InitialWayPoint != null && InitialWayPoint != "")
            {
                if (this.wayPointComponent == null)
                {
                    this.createWayPointComponent();
                    Components.Add(this.wayPointComponent);
                }
                this.wayPointComponent.SetInitialWayPoint(InitialWayPoint);
            }
            else
            {
                if (this.wayPointComponent != null)
                {
                    Components.Remove(wayPointComponent);
                    this.wayPointComponent.Destroy();
                    this.wayPointComponent = null;
                }
            }
        }

        private void createWayPointComponent()
        {
            // The null check stops a second component from being created, and the empty-name check
            // matches the callers.
            if (this.wayPointComponent == null && InitialWayPoint != null && InitialWayPoint != "")
            {
                // The component is initialized as soon as it is created, but it is not added to
                // Components; callers on the editor and runtime paths do that.
                wayPointComponent = (WayPointComponent) XWorld.Instance.CreateObject(false, typeof(WayPointComponent), this, "", "");
                wayPointComponent.Initialize();
            }
        }


        /// <summary>
        /// Same steps as EditorUpdateWayPointController, called from outside the editor.
        /// </summary>
        public void RuntimeWayPointAttach()
        {
            if (InitialWayPoint != null && InitialWayPoint != "")
            {
                if (this.wayPointComponent == null)
                {
                    this.createWayPointComponent();
                    Components.Add(this.wayPointComponent);
                }
                this.wayPointComponent.SetInitialWayPoint(InitialWayPoint);
            }
            else
            {
                if (this.wayPointComponent != null)
                {
                    Components.Remove(wayPointComponent);
                    this.wayPointComponent.Destroy();
                    this.wayPointComponent = null;
                }
            }
        }

        public WayPointComponent WayPointComponent
        {
            get { return wayPointComponent;} 
        }
    }
}
