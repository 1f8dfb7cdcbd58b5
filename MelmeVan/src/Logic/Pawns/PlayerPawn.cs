/*
 * Player character on the map: it builds its own sprite plane, animation, movement and collision
 * components, and executes the commands PlayerController sends. Initialization runs in two stages.
 * OnInitialize creates the animation, the textured plane and the movement component.
 * OnPreBeginPlay then sizes the collision box from the current sprite frame and registers the
 * shader parameters. Each update copies the animation's UV rectangle into those parameters.
 * Collision separation and ApplyRawPosition both keep the map position, scene node and collision
 * box in step, and the separation displacement is passed to the movement component.
 */
using System;
using System.Xml.Serialization;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Map.Components;
using Microsoft.Xna.Framework;
using MelmeVan.Logic.Map;
using MelmeVan.Logic.Sprite;
using Tomahawk.Runtime.Rendering;
using static Tomahawk.Runtime.Rendering.ShaderParameterUpdater;
using MelmeVan.Logic.UI;
using MelmeVan.Logic.Audio;


namespace MelmeVan.Logic.Pawns
{
    public class PlayerPawn : MapPawn
    {
        #region PlayerPawnCommand
        

        /// <summary>
        /// Commands sent by the controller. processCommand casts each one to this type and lets it
        /// act on the pawn.
        /// </summary>
        public abstract class PlayerPawnCommand : XPawn.PawnCommand { public abstract void Execute(PlayerPawn pawn); }

        public class MoveCommand : PlayerPawnCommand
        {
            public bool bJumped;
            public bool bIsMovingLeft;
            public bool bIsMovingRight;
            public bool bDeathJump;

            /// <summary>
            /// Only copies the flags onto the movement component; the motion itself is computed
            /// there.
            /// </summary>
            public override void Execute(PlayerPawn pawn)
            {
                pawn.MovementComponent.bJumping = bJumped;
                pawn.MovementComponent.bMovingLeft = bIsMovingLeft;
                pawn.MovementComponent.bMovingRight = bIsMovingRight;
                pawn.movementComponent.bDeathJump = bDeathJump;
            }
        }

        public class PauseCommand : PlayerPawnCommand
        {
            public override void Execute(PlayerPawn pawn)
            {
                pawn.DoPauseGame();
            }            
        }

        #endregion

        #region Properties & Fields
        [XmlIgnore]
        public Vector2 CurrentSpeed;
       
        [XmlElement("PlatformScale")]
        public float PlatformScale = 0.132f;

        [XmlElement("Sprite")]
        public string SpriteId = "";

        [XmlElement("Animation")]
        public string Animation = "";

        [XmlElement("Effect")]
        public string Effect = "";
        
        [XmlElement("SpeedThreeshold")]
        public float SpeedThreeshold = 0.25f;

        public enum PlayerAnimationState
        {
            None = 0,
            StandLeft,
            StandRight,
            WalkingLeft,
            WalkingRight,
            JumpStartLeft,
            JumpContinueLeft,
            JumpEndLeft,
            JumpStartRight,
            JumpContinueRight,
            JumpEndRight
        }

        /// <summary>
        /// Read by PlayerController, where Left and Right force the input. Die triggers the death
        /// sequence in StartAutoMovement.
        /// </summary>
        public enum AutoMovementDirections
        {
           None = 0,
           Die,
           Left,
           Right
        }

        [XmlIgnore]
        public DynamicCollisionBoxComponent CollisionComponent { get { return collisionComponent; } }

        [XmlIgnore]
        public PlayerAnimationComponent AnimationComponent { get { return animationComponent; } }

        #endregion

        #region Private members
        private XMaterialPlaneComponent planeComponent;
        private SpriteCatalog spriteCatalog;
        private MelmeVanManager gameManager;
        private DynamicCollisionBoxComponent collisionComponent;
        private PlayerAnimationComponent animationComponent;
        private AudioManager audioManager;

        /// <summary>
        /// Holds the displacement applied by the latest collision separation, stored as the old
        /// position minus the resolved position.
        /// </summary>
        Vector2 _separationSpeed;

        #endregion

        #region XObject Overrides

        protected override void processCommand(XPawn.PawnCommand command)
        {
            PlayerPawnCommand ppc = command as PlayerPawnCommand;
            ppc.Execute(this);
        }

        #endregion

        #region Event handling

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UpdateRequired = true;
            gameManager = (MelmeVanManager) XWorld.Instance.GetObject("MelmeVanManager");

            // Let's get the sprite catalog for this animation
            // An define a XMateriaPlaneComponent for rendering the sprite
            Map.Map map = (Map.Map) XWorld.Instance.GetObject("Map");

            // SpriteId is split on dots. The first part names the sprite catalog on the map and
            // the second names the animated sprite inside it.
            string[] parts = SpriteId.Split('.');

            spriteCatalog = map.GetSpriteCatalog(parts[0]);
            
            // Created and initialized here so that OnPreBeginPlay can read its current frame
            // coordinates.
            animationComponent = (PlayerAnimationComponent)XWorld.Instance.CreateObject(false, typeof(PlayerAnimationComponent), this, "", "");
            animationComponent.AnimSprite = spriteCatalog.GetSprite(parts[1]) as AnimSpriteDefinition;
            animationComponent.Initialize();

            Components.Add(animationComponent);

            createPlane();

            // The previous position starts equal to the current one and the previous step starts
            // at 1/60 s, so both previous values are set before the first update.
            PrevMapPosition.x = MapPosition.x;
            PrevMapPosition.y = MapPosition.y;
            PrevElapsedTime = 0.01666667f;

            audioManager = XWorld.Instance.GetObject("AudioManager") as AudioManager;

            createMovementComponent();
        }

        private void createPlane()
        {
            planeComponent = (XMaterialPlaneComponent)XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
            planeComponent.Material.MaterialName = @"Map_Material@MelmeVan.Content\Materials\Game";
            planeComponent.Material.DiffuseMapName = spriteCatalog.Texture;
            planeComponent.Layer = RenderManager.Layers.Enemies3;
            planeComponent.ResourcePool = Tomahawk.Runtime.Resources.ResourceManager.ResourcePool.Video;
            planeComponent.Initialize();

            AddComponent(planeComponent);

            // Until the animation reports a frame, the sprite UVs cover the whole texture.
            spriteUvCoords = new Vector4(0, 0, 1, 1);                                   

            planeComponent.SceneNode.Scale = new Vector3(PlatformScale);

            // Texture size in pixels, read again in OnPreBeginPlay; it is -1 until set.
            textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            textureWidth = planeComponent.QuadModel.DiffuseMapWidth;
        }

        private void createCollisionBox()
        {            
            // Box size is the UV span times the texture size, scaled like the plane. For example,
            // a frame 0.25 wide on a 512-pixel texture is 128 pixels, and times 0.132 gives a
            // width of 16.896.
            Vector2 size = new Vector2((spriteUvCoords.Z - spriteUvCoords.X) * textureWidth, (spriteUvCoords.W - spriteUvCoords.Y) * textureHeight);

            collisionComponent = (DynamicCollisionBoxComponent) XWorld.Instance.CreateObject(false, typeof(DynamicCollisionBoxComponent), this, "", "");
            collisionComponent.DebugPresentation = false;
            collisionComponent.Width = size.X * PlatformScale;
            collisionComponent.Height = size.Y * PlatformScale;
            collisionComponent.PositionX = MapPosition.x;
            collisionComponent.PositionY = MapPosition.y;
            collisionComponent.Initialize();

            AddComponent(collisionComponent);

            // Separation events move the pawn to the position the collision box resolved to.
            collisionComponent.OnSeparation +=new DynamicCollisionBoxComponent.CollsisionDelegate(collisionComponent_OnSeparation);

        }

        void collisionComponent_OnSeparation()
        {
            // The displacement is the old position minus the resolved one: moving from (10, 5) to
            // (10, 7) gives (0, -2).
            _separationSpeed.X = MapPosition.x;
            _separationSpeed.Y = MapPosition.y;

            CollisionComponent.CopyPosition(out MapPosition.x, out MapPosition.y);
            // Z is set to PlatformScale, as in ApplyRawPosition.
            SceneComponent.SceneNode.Position = new Vector3(MapPosition.x, MapPosition.y, PlatformScale);
            
            _separationSpeed.X -=MapPosition.x;
            _separationSpeed.Y -=MapPosition.y;

            // The movement component also learns whether the collision was with a walkable
            // surface.
            movementComponent.NotifyCollision(ref _separationSpeed, collisionComponent.CollidedWithWalkable);
        }

        private void getSpriteStatus()
        {
            animationComponent.GetSpriteCoords(ref spriteUvCoords);
        }

        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");

            dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        /// <summary>
        /// Called every update so the shader sees the texture size and the current animation
        /// frame's UVs.
        /// </summary>
        private void updateDynShaderParams()
        {
            dynParam_SizeX.Set(ref textureWidth);
            dynParam_SizeY.Set(ref textureHeight);
            dynParam_SpriteUvs.Set(ref spriteUvCoords);
        }

        IntShaderParam dynParam_SizeX;
        IntShaderParam dynParam_SizeY;

        Vector4ShaderParam dynParam_SpriteUvs;
        private int textureHeight = -1;
        private int textureWidth = -1;
        private Vector4 spriteUvCoords = new Vector4();

        private void createMovementComponent()
        {
            movementComponent = (MovementComponent)XWorld.Instance.CreateObject(false, typeof(MovementComponent), this, "", "");
            movementComponent.Initialize();

            Components.Add(movementComponent);
        }

        public MovementComponent MovementComponent { get { return movementComponent; } }

        /// <summary>
        /// Relies on the collision box created in OnPreBeginPlay. After the base class records the
        /// previous position, the scene node and the box are moved to the new map position.
        /// </summary>
        public override void ApplyRawPosition(ref Vector2 newPosition)
        {
            base.ApplyRawPosition(ref newPosition);

            SceneComponent.SceneNode.Position = new Vector3(MapPosition.x, MapPosition.y, PlatformScale);
            collisionComponent.MoveTo(MapPosition.x, MapPosition.y);
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            // The collision box is built after reading the current frame, so it matches that
            // frame's size rather than the full texture.
            getSpriteStatus();
            textureHeight = planeComponent.QuadModel.DiffuseMapHeight;
            textureWidth = planeComponent.QuadModel.DiffuseMapWidth;

            createCollisionBox();
            createDynShaderParams(planeComponent);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // The base update runs first and records PrevElapsedTime in MapPawn. Then the current
            // frame's UVs are fetched and pushed to the shader.
            getSpriteStatus();
            updateDynShaderParams();
        }

        public void DoPauseGame()
        {
            gameManager.ShowPauseMenu(PauseMenu.Modes.Game);
        }

        MovementComponent movementComponent;

        bool autoMovementActive = false;
        AutoMovementDirections autoMovementDirection = AutoMovementDirections.None;

        /// <summary>
        /// Die plays the death sound, disables collision and tells the controller to send a death
        /// jump. Left and Right are only stored here for the controller to read.
        /// </summary>
        public void StartAutoMovement(AutoMovementDirections newAutoMove)
        {
            autoMovementActive = true;
            autoMovementDirection = newAutoMove;

            if (newAutoMove == AutoMovementDirections.Die)
            {
                audioManager.PlaySound(SoundDefinition.Die);
                collisionComponent.Enable(false);
                (Controller as PlayerController).SetDeathAnimPendant();
            }
        }

        public AutoMovementDirections AutoMovementDirection { get { return autoMovementDirection; } }

        public bool AutoMovementActive { get { return autoMovementActive; } }

        #endregion


    }
}
