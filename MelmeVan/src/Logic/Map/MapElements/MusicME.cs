/*
 * A map element that starts a music score once the player pawn comes within ThreesholdDistance of
 * it during play. The first check that finds the pawn close enough moves it from Waiting to
 * Playing and calls PlayScore with SoundID; later updates skip the check. The first check runs in
 * OnPostBeginPlay, after the pawn has been looked up. In editor mode the element shows a Stencil
 * sprite marker on the HUD layer, rebuilt when the editor changes the layer or sprite and taken
 * out of the components around export. GetAbsoluteDimensions derives a pixel size from the
 * marker's UV rectangle, the 128 texture size, the layer scale and MapSize.
 */
using System.Xml.Serialization;
using MelmeVan.Logic.Map;
using MelmeVan.Logic.Pawns;
using MelmeVan.Logic.Sprite;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Rendering;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;
using static Tomahawk.Runtime.Resources.ResourceManager;

namespace MelmeVan.Logic.Map.MapElements
{
    [XMLArchetype("MelmeVan.Content\\ArchetypesDefinitions\\Map\\MapElement\\MusicME.xml")]
    public class MusicME: MapElement
    {        
        /// <summary>
        /// Compared with the straight-line distance between the pawn's and this element's
        /// MapPosition.
        /// </summary>
        [XmlElement("ThreesholdDistance")]
        public float ThreesholdDistance = 10.0f;

        /// <summary>
        /// Score handed to AudioManager.PlayScore when the element triggers.
        /// </summary>
        [XmlElement("SoundID")]
        public MelmeVanManager.MusicScores SoundID;

        /// <summary>
        /// Waiting checks proximity on every play update, and Playing does nothing. Nothing here
        /// moves the state back, so the score starts at most once after OnInitialize.
        /// </summary>
        enum states
        {
            Waiting,
            Playing,
        }

        private Map parentMap;
        private XMaterialPlaneComponent debugPlane;
        private SpriteCatalog spriteCatalog;
        private SpriteAnimator spriteAnimator;
        private SpriteDefinition spriteDef;
        private AudioManager audioManager;
        private states currentState;
        /// <summary>
        /// Looked up in OnPostBeginPlay, not OnInitialize. checkPlayerProximity dereferences it, so
        /// no check may run before that.
        /// </summary>
        private PlayerPawn pPawn;

        // DEBUG
        private int textureHeight = -1;
        /// <summary>
        /// Both sizes stay -1 until setDebugPlanePosition sets them to 128. Outside editor mode the
        /// UV rectangle also stays zero, so GetAbsoluteDimensions returns a zero vector.
        /// </summary>
        private int textureWidth = -1;
        private Vector4 spriteUvCoords = new Vector4();
        private int DEBUG_TEXTURE_SIZE = 128;
        private bool refreshTextureSize = false;
        private Vector2 _dT = Vector2.Zero;
        private IntShaderParam dynParam_SizeX;
        private IntShaderParam dynParam_SizeY;
        private Vector4ShaderParam dynParam_SpriteUvs;


        #region Life Cycle

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UpdateRequired = true;
            // Hard cast: the parent must be a Map. createPlaneComponent also reads the parent as a
            // Map.
            parentMap = (Map)parent;
            createPlaneComponent();
            currentState = states.Waiting;

            audioManager = (AudioManager)Tomahawk.Runtime.Logic.XWorld.Instance.GetObject("AudioManager");
        }

        protected override void OnPostBeginPlay()
        {
            base.OnPostBeginPlay();
            pPawn = Tomahawk.Runtime.Logic.XWorld.Instance.GetControllers()[0].ControlledPawn as PlayerPawn;

            if (!IsEditorMode)
            {
                // The score starts here only if the player begins within ThreesholdDistance.
                checkPlayerProximity(0);
            }

            if (debugPlane != null)
            {
                // dyn shader params
                createDynShaderParams(debugPlane);
            }
            
        }

        private void createPlaneComponent()
        {
            if (IsEditorMode)
            {
                // get component and initialize
                SpriteCatalog sc = (parent as Map).GetSpriteCatalog("Editor");
                // Marker UV rectangle, read once. GetAbsoluteDimensions multiplies it by
                // textureWidth and textureHeight, which setDebugPlanePosition sets.
                sc.GetSprite("Stencil").GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
                // Material, pool and layer are set before Initialize; then the plane becomes a
                // component of this element.
                debugPlane = Tomahawk.Runtime.Logic.XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "") as XMaterialPlaneComponent;
                debugPlane.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
                debugPlane.Material.DiffuseMapName = sc.Texture;
                debugPlane.ResourcePool = ResourcePool.Pendant;
                debugPlane.Layer = RenderManager.Layers.Hud;
                debugPlane.Initialize();
                AddComponent(debugPlane);


                setDebugPlanePosition();
            }
        }
       
        private void setDebugPlanePosition()
        {
            // get scale
            DEBUG_TEXTURE_SIZE = 128;
            // Sets the texture sizes that GetAbsoluteDimensions multiplies the UV extents by.
            textureWidth = textureHeight = DEBUG_TEXTURE_SIZE;
            float scale = GetScaleFromLayer(Layer);
            // X and Y use four times the layer scale, and Z uses the layer scale itself.
            debugPlane.SceneNode.Scale = new Vector3(scale*4, scale*4, scale);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // In the editor the state machine is skipped, so no score starts while editing.
            if (!IsEditorMode)
            {
                switch (currentState)
                {
                    case states.Waiting:
                        checkPlayerProximity(elapsedTime);
                        break;
                    case states.Playing:
                        break;
                    default:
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
            // The offset here is pawn minus element, the reverse of EndPointME; this does not
            // change its length.
            _dT.X = pPawn.MapPosition.x - this.MapPosition.x;
            _dT.Y = pPawn.MapPosition.y - this.MapPosition.y;
            

            // For example, an offset of (6, 8) gives 10, which is not below the default 10, so the
            // score keeps waiting; (6, 7) gives about 9.2 and starts it.
            float distance = System.Math.Abs(_dT.Length());

            if ((distance) < ThreesholdDistance)
            {                
                // The state changes before PlayScore, so later updates skip the proximity check.
                currentState = states.Playing;

                // start playing
                audioManager.PlayScore(SoundID);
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
            dynParam_SizeX.Set(ref DEBUG_TEXTURE_SIZE);
            dynParam_SizeY.Set(ref DEBUG_TEXTURE_SIZE);
            dynParam_SpriteUvs.Set(ref spriteUvCoords);
        }

        public override void OnBeforeDestroy()
        {            
            base.OnBeforeDestroy();

            // The marker plane is detached and destroyed before the element goes away.
            destroyPlaneComponent();
        }

        #endregion

        #region Overridings

        public override Vector2 GetAbsoluteDimensions()
        {
            Vector2 value = new Vector2();
            // For example, a UV width of 0.25 times a texture width of 128 gives 32 pixels, which
            // is then multiplied by the layer scale and MapSize.
            value.X = (spriteUvCoords.Z - spriteUvCoords.X) * textureWidth;
            value.Y = (spriteUvCoords.W - spriteUvCoords.Y) * textureHeight;

            // return pixel dimensions            
            return GetScaleFromLayer(Layer) * this.MapSize * value;
        }

        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);

            if (debugPlane != null)
                debugPlane.SetVisible(isActive, true);
        }

        /// <summary>
        /// The plane is rebuilt so its scale follows the new layer; shader parameters are added
        /// again because the new plane has none.
        /// </summary>
        public override void EditorUpdateLayer()
        {
            base.EditorUpdateLayer();

            destroyPlaneComponent();
            createPlaneComponent();
            if (debugPlane != null)
                createDynShaderParams(debugPlane);

            refreshTextureSize = true;
        }

        /// <summary>
        /// Clears the sprite references, then rebuilds the plane, which reads the Stencil sprite
        /// coordinates again.
        /// </summary>
        public void EditorUpdateSprite()
        {
            destroySprite();
            destroyPlaneComponent();

            createPlaneComponent();
            if (debugPlane != null)
                createDynShaderParams(debugPlane);

            refreshTextureSize = true;
        }

        private void destroyPlaneComponent()
        {
            // The null check makes repeated calls harmless. Clearing the field stops OnUpdate and
            // SetActive from touching the destroyed plane.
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
            // Removed before export and added back in EditorDoneExport, so the two calls are meant
            // to come as a pair.
            Components.Remove(debugPlane);

        }

        public override void EditorDoneExport()
        {
            base.EditorDoneExport();
            Components.Add(debugPlane);
        }
        
        #endregion
    }
}
