/*
 * Drives the active engine camera over a 2D map through a per-frame mode machine. ChangeState
 * stores a mode and runs that mode's one-time setup. OnUpdate then runs the mode's per-frame step,
 * which writes position, and every branch ends in setValues, which clamps velocity, adds it to
 * position and aims the camera straight down at (X, Y, 0). The following modes glide toward a
 * target along a two-key curve and switch to the matching fixed mode when the curve runs out.
 * Editor mode reads gamepad and keyboard input each frame to pan, zoom and move a cursor sprite,
 * and raises the delegate fields so other code can react.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;
using Tomahawk;
using Tomahawk.Serialization;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Rendering;

namespace MelmeVan.Logic.Map
{
    public class MapCameraManager : XObject
    {
		/// <summary>
		/// The mode picks which setup runs in ChangeState and which per-frame step runs in
		/// OnUpdate; each of the six values has a branch in both switches.
		/// </summary>
		public enum CameraManagerMode
		{
			//FollowingMapElement or FollowingPlayerPawn and FixedMapElement or FixedPlayerPawn
			FollowingMapElement,
			Free,
            FixedMapElement,
            FollowingPlayerPawn,
            FixedPlayerPawn,
            EditorMode

		}

        #region Variables

		/// <summary>
		/// Per-axis speed cap applied by setValues; velocity is added to position once per frame
		/// without scaling by elapsed time.
		/// </summary>
		[XmlIgnore]
		public float MaxVelocity = 1.5f;

		[XmlIgnore]
		public float DefaultDistance = 250.0f;

		/// <summary>
		/// Added by the Move methods to the scaled previous velocity, so one call with zero prior
		/// velocity gives a velocity of exactly this value.
		/// </summary>
		[XmlIgnore]
		public float Acceleration = 1.0f;

		/// <summary>
		/// Amount taken off each velocity axis per frame by decreaseVelocity in Free mode, stopping
		/// at zero.
		/// </summary>
		[XmlIgnore]
		public float Decceleration = 0.5f;

		/// <summary>
		/// The four margins are dead-zone sizes around the camera's X/Y in world units, used by the
		/// pawn tracking and cursor limit checks; editor zoom rescales them in place by the
		/// new-to-old Z ratio.
		/// </summary>
		[XmlIgnore]
		public float MarginXLeft = 20;

		[XmlIgnore]
		public float MarginXRight = 20;

		[XmlIgnore]
		public float MarginYBottom = 50;

		/// <summary>
		/// Negative by default, so the upper test "Y &gt; position.Y + MarginYTop" is compared
		/// against a point below the camera centre.
		/// </summary>
		[XmlIgnore]
		public float MarginYTop = -50;

		/// <summary>
		/// Vertical offset added to the player pawn's Y so the camera sits above the pawn in the
		/// pawn modes.
		/// </summary>
		[XmlIgnore]
		public float YCameraDistance = 20.0f;

        /// <summary>
        /// Asset name loaded into stickCurve when editor mode starts; that curve maps absolute
        /// stick deflection to a speed factor.
        /// </summary>
        [XmlElement("StickCurveAsset")]
        public String StickCurveAsset;

		#endregion

		#region Attributes
		/// <summary>
		/// Camera eye position; Z is the height above the map plane, and lookAtPosition is this
		/// with Z forced to 0.
		/// </summary>
		private Vector3 position;
        private Vector3 lookAtPosition;
        private Vector3 velocity;
        /// <summary>
        /// Two-key curves for the following modes: key 0 holds the start position and the last key
        /// is rewritten each frame with the target's current position.
        /// </summary>
        private Curve curveX;
        private Curve curveY;
        /// <summary>
        /// Frame index into the curves; it advances by one per update regardless of elapsed time.
        /// </summary>
        private int curveCounter;
        private int totalPoints;
        /// <summary>
        /// Read by OnUpdate each frame; assigned only in OnInitialize and ChangeState.
        /// </summary>
        private CameraManagerMode currentState = CameraManagerMode.Free;
        private bool debugMode = false;
        private bool pickingMode = false;

        private MapElement mapElement;

        // Pawn reference for those modes that need to follow him
        private MelmeVan.Logic.Pawns.MapPawn playerPawn;

        /// <summary>
        /// Previous frame's tracked point (pawn or cursor). The dead-zone checks move the camera by
        /// the change since this point, then overwrite it.
        /// </summary>
        private float lastTrackedX;
        private float lastTrackedY;
        /// <summary>
        /// Editor pan and cursor speed in world units per second at full curve output; rescaled by
        /// zoom so on-screen speed stays the same.
        /// </summary>
        private float cursorVelocity = 80f;
        private Vector3 cursorPosition = new Vector3();
        /// <summary>
        /// Cursor sprite quad in editor mode; null until editor setup or the PickingMode setter
        /// creates it.
        /// </summary>
        private XMaterialPlaneComponent planeComponent;
        /// <summary>
        /// UV rectangle of the current cursor sprite, filled from the sprite catalog and pushed to
        /// the shader each frame.
        /// </summary>
        private Vector4 spriteUvCoords = new Vector4();
        /// <summary>
        /// Frames a held D-pad Up or Down must last before the held state starts repeating its
        /// event every frame.
        /// </summary>
        private int maxTotalFrames = 20;
        private Tomahawk.Runtime.Resources.Generic.Curve stickCurve;
        /// <summary>
        /// Fixed size written into both texture size shader parameters on every update.
        /// </summary>
        private int DEBUG_TEXTURE_SIZE = 128;
        private int textureHeight = -1;
        private int textureWidth = -1;

        #endregion

        #region Delegates

        /// <summary>
        /// Parameterless callback type for all input events below; every raise site checks for null
        /// first and calls it synchronously inside OnUpdate.
        /// </summary>
        public delegate void MapCameraManagerDelegate();

        #endregion

        #region Events

        // I/O EVENTS

        [XmlIgnore]
        public MapCameraManagerDelegate OnButtonAPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnButtonLSPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnButtonBPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnKeyDelPressed;

        // Picking events

        [XmlIgnore]
        public MapCameraManagerDelegate OnMovingCursor;

        [XmlIgnore]
        public MapCameraManagerDelegate OnButtonLeftShoulderPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnButtonRightShoulderPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnButtonAPushed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnButtonBPushed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnDPADLeftAPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnDPADRightAPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnDPADLeftPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnDPADRightPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnDPADUpPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnDPADDownPressed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnDPADUpPushed;

        [XmlIgnore]
        public MapCameraManagerDelegate OnDPADDownPushed;
        #endregion

        #region Properties
        /// <summary>
        /// Read-only for callers; changes go through the Set and Move methods or the per-mode
        /// updates.
        /// </summary>
        [XmlIgnore]
        public Vector3 Position { get { return position; } }
        [XmlIgnore]
		public CameraManagerMode CurrentMode { get { return currentState; } }
        [XmlIgnore]
        public bool DebugModeActive { get { return debugMode; } }
        [XmlIgnore]
        public Vector3 CursorPosition { get { return cursorPosition; } set { cursorPosition = value; } }
        [XmlIgnore]
        public float CursorX { get { return cursorPosition.X; } set { cursorPosition.X = value; } }
        [XmlIgnore]
        public float CursorY { get { return cursorPosition.Y; } set { cursorPosition.Y = value; } }
        /// <summary>
        /// Setting this destroys and rebuilds the cursor plane to swap its sprite, so it needs the
        /// "Map" object and its "Editor" catalog; the new plane starts again at the 0.25 scale.
        /// </summary>
        public bool PickingMode { get { return pickingMode; } set { pickingMode = value; editorUpdateSprite(); } }
        #endregion

        #region Dynamic ShaderParams

        // Dynamic Shader Params
        private ShaderParameterUpdater.IntShaderParam dynParam_SizeX;
        private ShaderParameterUpdater.IntShaderParam dynParam_SizeY;
        private ShaderParameterUpdater.Vector4ShaderParam dynParam_SpriteUvs;

        #endregion

        /// <summary>
        /// Puts the camera DefaultDistance above the origin. The mode field is assigned directly
        /// rather than through ChangeState, so no mode setup runs here.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            position = new Vector3(0.0f, 0.0f, this.DefaultDistance);
            velocity = Vector3.Zero;

            currentState = CameraManagerMode.FixedMapElement;

            debugMode = false;

            curveX = new Curve();
            curveY = new Curve();

            // Linear pre and post loops only matter outside [0, totalPoints]; the following
            // updates only evaluate inside that range.
            curveX.PostLoop = CurveLoopType.Linear;
            curveY.PostLoop = CurveLoopType.Linear;

            curveX.PreLoop = CurveLoopType.Linear;
            curveY.PreLoop = CurveLoopType.Linear;

            UpdateRequired = true;
        }

        /// <summary>
        /// Runs after OnInitialize; the "Map" object must already exist, since its PlayMode is read
        /// with no null check.
        /// </summary>
        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();
            var map = Tomahawk.Runtime.Logic.XWorld.Instance.GetObject("Map") as Map;

            if(map.PlayMode == Map.MapPlayMode.Editor)
            {
                // Editor setup creates the cursor plane, so the check below then finds it and
                // registers its shader parameters.
                ChangeState(CameraManagerMode.EditorMode);
            }

            if(planeComponent != null)
            {
                createDynShaderParams(planeComponent);
            }
        }


        #region Initialization State Functions

        /// <summary>
        /// Builds a curve from the camera's current X/Y at key 0 to the element's position at key
        /// 50. The per-frame update keeps moving the end key as the element moves. Does nothing
        /// while mapElement is null.
        /// </summary>
        private void initializationFollowingMapElementMode()
        {
            if (mapElement != null)
            {
                curveX.Keys.Clear();
                curveY.Keys.Clear();

                totalPoints = 50;

                curveX.Keys.Add(new CurveKey(0, position.X));
                curveY.Keys.Add(new CurveKey(0, position.Y));

                curveX.Keys.Add(new CurveKey(totalPoints, mapElement.MapPosition.x));
                curveY.Keys.Add(new CurveKey(totalPoints, mapElement.MapPosition.y));

                curveCounter = 0;
            }
        }

        

        /// <summary>
        /// Same curve setup toward the first local controller's pawn, over 100 frames. The end key
        /// is not offset by YCameraDistance here; the first update adds that offset when it
        /// rewrites the key.
        /// </summary>
        private void initializationFollowingPlayerPawnMode()
        {
            playerPawn = (MelmeVan.Logic.Pawns.MapPawn)Tomahawk.Runtime.Logic.XWorld.Instance.GetLocalControllers().First().ControlledPawn;

            curveX.Keys.Clear();
            curveY.Keys.Clear();

            totalPoints = 100;

            curveX.Keys.Add(new CurveKey(0, position.X));
            curveY.Keys.Add(new CurveKey(0, position.Y));

            curveX.Keys.Add(new CurveKey(totalPoints, playerPawn.MapPosition.x));
            curveY.Keys.Add(new CurveKey(totalPoints, playerPawn.MapPosition.y));

            curveCounter = 0;
        }

        private void initializationFreeMode()
        {
            velocity = Vector3.Zero;
        }

        /// <summary>
        /// Snaps the camera onto the element and seeds the tracked point, so the first fixed update
        /// starts from zero movement.
        /// </summary>
        private void initializationFixedMapElementMode()
        {
            if (mapElement != null)
            {
                velocity = Vector3.Zero;
                lastTrackedX = mapElement.MapPosition.x;
                lastTrackedY = mapElement.MapPosition.y;
                position.X = mapElement.MapPosition.x;
                position.Y = mapElement.MapPosition.y;
            }
        }

        /// <summary>
        /// Snaps onto the pawn, YCameraDistance above it. lastTrackedY stores the pawn's own Y
        /// without the offset, which matches how the per-frame update compares it.
        /// </summary>
        private void initializationFixedPlayerPawnMode()
        {
            playerPawn = (MelmeVan.Logic.Pawns.MapPawn)Tomahawk.Runtime.Logic.XWorld.Instance.GetLocalControllers().First().ControlledPawn;

            velocity = Vector3.Zero;
            lastTrackedX = playerPawn.MapPosition.x;
            lastTrackedY = playerPawn.MapPosition.y;
            position.X = playerPawn.MapPosition.x;
            position.Y = playerPawn.MapPosition.y + YCameraDistance;
        }

        /// <summary>
        /// Resets camera and cursor to the origin at height 150, creates the cursor plane and loads
        /// the stick response curve used by both editor input handlers.
        /// </summary>
        private void initializationEditorMode()
        {
            velocity = Vector3.Zero;
            cursorPosition = Vector3.Zero;
            position = Vector3.Zero;
            position.Z = 150.0f;

            createPlaneComponent();

            stickCurve = new Tomahawk.Runtime.Resources.Generic.Curve(this.StickCurveAsset);
        }


        #endregion Initialization State Functions

        #region State Functions


        /// <summary>
        /// Every mode change must go through here so its setup runs. Re-entering the current mode
        /// restarts its setup, for example rewinding a following curve to frame 0.
        /// </summary>
        protected void ChangeState(CameraManagerMode newState)
		{
            this.currentState = newState;

			switch (currentState)
			{
                case CameraManagerMode.FollowingMapElement:
                    initializationFollowingMapElementMode();
                    break;

                case CameraManagerMode.Free:
                    initializationFreeMode();
                    break;
                    
                case CameraManagerMode.FixedMapElement:
                    initializationFixedMapElementMode();
                    break;

                case CameraManagerMode.FollowingPlayerPawn:
                    initializationFollowingPlayerPawnMode();
                    break;

                case CameraManagerMode.EditorMode:
                    initializationEditorMode();
                    break;

                case CameraManagerMode.FixedPlayerPawn:
                    initializationFixedPlayerPawnMode();
                    break;

			} //End switch (currentState)

		}


		/// <summary>
		/// Exactly one mode branch runs per frame. Free mode applies the velocity first and decays
		/// it afterwards, so a Move call takes effect for at least one frame before decay.
		/// </summary>
		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

            switch (currentState)
            {
                case CameraManagerMode.FollowingMapElement:
                    updateFollowingMapElementMode(elapsedTime);
                    setValues(elapsedTime);
                    break;

                case CameraManagerMode.Free:
                    setValues(elapsedTime);
                    decreaseVelocity();
                    break;

                case CameraManagerMode.FixedMapElement:
                    updateFixedMapElementMode(elapsedTime);
                    setValues(elapsedTime);
                    break;

                case CameraManagerMode.FollowingPlayerPawn:
                    updateFollowingPlayerPawnMode(elapsedTime);
                    setValues(elapsedTime);
                    break;

                case CameraManagerMode.FixedPlayerPawn:
                    updateFixedPlayerPawnMode(elapsedTime);
                    setValues(elapsedTime);
                    break;

                case CameraManagerMode.EditorMode:
                    updateEditorMode(elapsedTime);
                    setValues(elapsedTime);
                    break;
            }
            // Shader parameters are pushed only once the quad's model is ready. They are
            // registered in OnPreBeginPlay or when the sprite is rebuilt.
            if(planeComponent != null && planeComponent.QuadModel.IsReady)
            {
                updateDynShaderParams();
            }

		}

        /// <summary>
        /// Clamps each axis separately. For example, with MaxVelocity 1.5 a velocity of (2.3, -1.7)
        /// becomes (1.5, -1.5) before it is added to position.
        /// </summary>
        private void setValues(float elapsedTime)
        {
            if (Math.Abs(velocity.X) >= MaxVelocity)
            {
                if (velocity.X > 0)
                    velocity.X = MaxVelocity;
                else
                    velocity.X = -1 * MaxVelocity;
            }

            if (Math.Abs(velocity.Y) >= MaxVelocity)
            {
                if (velocity.Y > 0)
                    velocity.Y = MaxVelocity;
                else
                    velocity.Y = -1 * MaxVelocity;
            }

            position += velocity;

            // The camera always looks straight down the Z axis at the map plane, with +Y as screen
            // up.
            lookAtPosition = position;
            lookAtPosition.Z = 0;

            // Debug view raises the eye to 950 for this LookAt only and restores Z, so the stored
            // height and later zoom logic are unaffected.
            if (debugMode)
            {
                float lastPositionZ = position.Z;
                position.Z = 950.0f;
                Engine.Instance.CameraManager.ActiveCamera.LookAt(position, lookAtPosition, Vector3.UnitY);
                position.Z = lastPositionZ;
            }
            else
            {
                Engine.Instance.CameraManager.ActiveCamera.LookAt(position, lookAtPosition, Vector3.UnitY);
            }
        }

        #endregion

        #region Editor Functions
        /// <summary>
        /// Chooses the on or off cursor sprite from the "Editor" catalog by pickingMode, then
        /// builds a quad owned by this object that uses the catalog texture on a foreground layer
        /// in the level resource pool.
        /// </summary>
        private void createPlaneComponent()
		{
            var map = Tomahawk.Runtime.Logic.XWorld.Instance.GetObject("Map") as Map;

            var spriteCatalog = map.GetSpriteCatalog("Editor");

            if(pickingMode)
            {
                spriteCatalog.GetSprite("CursorPickedOn").GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            }
            else
            {
                spriteCatalog.GetSprite("CursorPickedOff").GetSpriteCoords(-1, out spriteUvCoords.X, out spriteUvCoords.Y, out spriteUvCoords.Z, out spriteUvCoords.W);
            }

            planeComponent = (XMaterialPlaneComponent)Tomahawk.Runtime.Logic.XWorld.Instance.CreateObject(false, typeof(XMaterialPlaneComponent), this, "", "");
            planeComponent.Material.MaterialName = "Map_Material@MelmeVan.Content\\Materials\\Game";
            planeComponent.Material.DiffuseMapName = spriteCatalog.Texture;
            planeComponent.Layer = RenderManager.Layers.ForegroundLayer8;
            planeComponent.ResourcePool = ResourceManager.ResourcePool.Level;
            planeComponent.Initialize();
            setDebugPlanePosition();
        }

        /// <summary>
        /// Gives the new cursor quad a base scale of 0.25 on every axis; editor zoom later scales X
        /// and Y from this value.
        /// </summary>
        private void setDebugPlanePosition()
		{
            float multiplier = 0.25f;

            planeComponent.SceneNode.Scale = new Vector3(multiplier * 1.0f, multiplier * 1.0f, multiplier);		
		}

        /// <summary>
        /// The new plane has a new quad model, so the dynamic shader parameters have to be
        /// registered on it again after it is recreated.
        /// </summary>
        private void editorUpdateSprite()
        {
            destroyPlaneComponent();
            createPlaneComponent();
            createDynShaderParams(planeComponent);
        }

        private void destroyPlaneComponent()
        {
            if (planeComponent != null)
            {
                planeComponent.Destroy();
                planeComponent = null;
            }
        }

        /// <summary>
        /// Right stick pans the camera and moves the cursor by the same amount, so the cursor keeps
        /// its place on screen. The triggers zoom, and the cursor scale, speed and margins all
        /// follow the zoom ratio.
        /// </summary>
        private void handleCameraInput(float elapsedTime)
        {
            var playerIndex = Engine.Instance.PlayerManager.DefaultPlayer.LogicIndex;
            
            float posX = Engine.Instance.InputManager.GetGamePadThumbsticks(playerIndex).Right.X;
            float posY = Engine.Instance.InputManager.GetGamePadThumbsticks(playerIndex).Right.Y;

            // A 0.1 dead zone per axis decides direction. The curve below then turns the absolute
            // deflection into the speed factor, so the sign comes only from these flags.
            bool stickLeft = posX < -0.1;
            bool stickRight = posX > 0.1;
            bool stickUp = posY > 0.1;
            bool stickDown = posY < -0.1; 
            
            var triggers = Engine.Instance.InputManager.GetGamePadTriggers(playerIndex);

            bool triggerLeft = triggers.Left > 0.1;
            // The right trigger is read through a second call rather than the triggers value
            // above; both are read in the same update.
            bool triggerRight = Engine.Instance.InputManager.GetGamePadTriggers(playerIndex).Right > 0.1; 
            
            
            posX = stickCurve.XnaCurve.Evaluate(Math.Abs(posX));
            posY = stickCurve.XnaCurve.Evaluate(Math.Abs(posY));

            if (stickLeft)
            {
                position.X -= cursorVelocity * elapsedTime * posX;
                cursorPosition.X -= cursorVelocity * elapsedTime * posX;
            }

            if (stickRight)
            {
                position.X += cursorVelocity * elapsedTime * posX;
                cursorPosition.X += cursorVelocity * elapsedTime * posX;
            }
                
            if (stickUp)
            {
                position.Y += cursorVelocity * elapsedTime * posY;
                cursorPosition.Y += cursorVelocity * elapsedTime * posY;
            }

            if (stickDown)
            {
                position.Y -= cursorVelocity * elapsedTime * posY;
                cursorPosition.Y -= cursorVelocity * elapsedTime * posY;
            }

            float lastZValue = position.Z;
            float newScale = planeComponent.SceneNode.Scale.X;

            // Pressing both triggers zooms neither way. Example: Z 150, speed 80, elapsed 0.5 with
            // left trigger gives Z 110 and scale 0.25 × 110/150 ≈ 0.183.
            if (triggerLeft && !triggerRight)
            {
                position.Z -= cursorVelocity * elapsedTime;
                newScale = newScale * position.Z / lastZValue;


                planeComponent.SceneNode.Scale = new Vector3(newScale, newScale, 1);
            }

            if (triggerRight && !triggerLeft)
            {
                position.Z += cursorVelocity * elapsedTime;
                newScale = newScale * position.Z / lastZValue;


                planeComponent.SceneNode.Scale = new Vector3(newScale, newScale, 1);
            }

            // With both triggers held the ratio is 1, so nothing changes. Otherwise a ratio of
            // 110/150 turns speed 80 into about 58.7 and a margin of 20 into about 14.7.
            if (triggerLeft || triggerRight)
            {
                cursorVelocity = position.Z * cursorVelocity / lastZValue;

                MarginXLeft = position.Z * MarginXLeft / lastZValue;
                MarginXRight = position.Z * MarginXRight / lastZValue;
                MarginYBottom = position.Z * MarginYBottom / lastZValue;
                MarginYTop = position.Z * MarginYTop / lastZValue;
            }

            // Syncing the tracked point to the cursor here keeps checkCursorLimits, which runs
            // later in the same frame, from counting this pan as cursor movement and moving the
            // camera a second time.
            if (stickLeft || stickDown || stickRight || stickUp || triggerLeft || triggerRight)
            {
                if (OnMovingCursor != null)
                    OnMovingCursor();

                lastTrackedY = cursorPosition.Y;
                lastTrackedX = cursorPosition.X;
            }
        }

        /// <summary>
        /// Left stick moves only the cursor. Button, trigger, shoulder and D-pad states are turned
        /// into delegate calls, and the cursor quad is finally placed at the cursor position.
        /// </summary>
        private void handleCursorInput(float elapsedTime)
        {
            var playerIndex = Engine.Instance.PlayerManager.DefaultPlayer.LogicIndex;

            float posX = Engine.Instance.InputManager.GetGamePadThumbsticks(playerIndex).Left.X;
            float posY = Engine.Instance.InputManager.GetGamePadThumbsticks(playerIndex).Left.Y;

            bool left = posX < -0.1;
            bool right = posX > 0.1;
            bool up = posY > 0.1;
            bool down = posY < -0.1;

            // TestButtonPressed gives the press used for toggles and one-shot events. The
            // GetGamePadButtonState reads give the held state.
            bool buttonA = Engine.Instance.InputManager.TestButtonPressed(playerIndex, Tomahawk.Runtime.Input.InputManager.THGamePadButtons.A);
            bool buttonASet = Engine.Instance.InputManager.GetGamePadButtonState(playerIndex).A == ButtonState.Pressed;
            bool buttonKeyDel = Engine.Instance.InputManager.GetKeyboardIsDown(Keys.Delete);
            bool buttonB = Engine.Instance.InputManager.TestButtonPressed(playerIndex, Tomahawk.Runtime.Input.InputManager.THGamePadButtons.B);
            bool buttonRTest = Engine.Instance.InputManager.TestButtonPressed(playerIndex, Tomahawk.Runtime.Input.InputManager.THGamePadButtons.RightTrigger);
            bool buttonLeftShoulder = Engine.Instance.InputManager.TestButtonPressed(playerIndex, Tomahawk.Runtime.Input.InputManager.THGamePadButtons.LeftShoulder);
            bool buttonRightShoulder = Engine.Instance.InputManager.TestButtonPressed(playerIndex, Tomahawk.Runtime.Input.InputManager.THGamePadButtons.RightShoulder);
            bool buttonLS = Engine.Instance.InputManager.TestButtonPressed(playerIndex, Tomahawk.Runtime.Input.InputManager.THGamePadButtons.LeftStick);
            bool buttonLSSet = Engine.Instance.InputManager.GetGamePadButtonState(playerIndex).B == ButtonState.Pressed;

            bool dPadLeft = Engine.Instance.InputManager.GetGamePadDPad(playerIndex).Left == ButtonState.Pressed;
            bool dPadRight = Engine.Instance.InputManager.GetGamePadDPad(playerIndex).Right == ButtonState.Pressed;

            bool dPadUpTest = Engine.Instance.InputManager.TestDPadButtonPressed(playerIndex, Tomahawk.Runtime.Input.InputManager.THDPadKeys.Up);
            bool dPadDownTest = Engine.Instance.InputManager.TestDPadButtonPressed(playerIndex, Tomahawk.Runtime.Input.InputManager.THDPadKeys.Down);

            bool dPadUp = Engine.Instance.InputManager.GetGamePadDPad(playerIndex).Up == ButtonState.Pressed;
            bool dPadDown = Engine.Instance.InputManager.GetGamePadDPad(playerIndex).Down == ButtonState.Pressed;

            posX = stickCurve.XnaCurve.Evaluate(Math.Abs(posX));
            posY = stickCurve.XnaCurve.Evaluate(Math.Abs(posY));
            if (left)
            {
                cursorPosition.X -= cursorVelocity * elapsedTime * posX;
            }

            if (right)
            {
                cursorPosition.X += cursorVelocity * elapsedTime * posX;
            }

            if (up)
            {
                cursorPosition.Y += cursorVelocity * elapsedTime * posY;
            }

            if (down)
            {
                cursorPosition.Y -= cursorVelocity * elapsedTime * posY;
            }

            // Flips the field directly, not through the PickingMode setter, so the cursor sprite
            // is not rebuilt on this path.
            if (buttonA)
            {
                pickingMode = !pickingMode;

                if (OnButtonAPressed != null)
                    OnButtonAPressed();
            }

            if (buttonB && pickingMode == true)
            {
                if (OnButtonBPressed != null)
                    OnButtonBPressed();
            }

            if (buttonKeyDel && pickingMode == true)
            {
                if (OnKeyDelPressed != null)
                    OnKeyDelPressed();
            }

            if ((buttonRTest) && pickingMode == true)
            {
                if (OnButtonBPressed != null)
                    OnButtonBPressed();
            }

            // Fires on every frame A is held except the frame of the press itself, which raised
            // OnButtonAPressed above.
            if (buttonASet && buttonA == false)
            {
                if (OnButtonAPushed != null)
                    OnButtonAPushed();
            }

            if (buttonLeftShoulder)
            {
                if (OnButtonLeftShoulderPressed != null)
                    OnButtonLeftShoulderPressed();
            }

            if (buttonRightShoulder)
            {
                if (OnButtonRightShoulderPressed != null)
                    OnButtonRightShoulderPressed();
            }

            // When A is held, a held D-pad left raises only the A variant; otherwise it raises the
            // plain event. Both fire on every frame the direction is held.
            if (dPadLeft && buttonASet == true)
            {
                if (OnDPADLeftAPressed != null)
                    OnDPADLeftAPressed();
            }
            else if(dPadLeft == true)
            {
                if (OnDPADLeftPressed != null)
                    OnDPADLeftPressed();
            }

            if(dPadRight && buttonASet == true)
            {
                if (OnDPADRightAPressed != null)
                    OnDPADRightAPressed();
            }
            else if (dPadRight == true)
            {
                if (OnDPADRightPressed != null)
                    OnDPADRightPressed();
            }

            // Up and Down share one hold counter, which resets only when both are released.
            // Holding both adds two per frame.
            if(!dPadDown && !dPadUp)
            {
                totalFramesLastDPADPushed = 0;
            }

            // Hold repeat: on frame 1 the press test fires the event. Frames 2–19 are held but
            // muted. From frame 20 on the count is no longer under 20, so the event fires every
            // frame.
            if(dPadUp)
            {
                totalFramesLastDPADPushed++;
                if(totalFramesLastDPADPushed < maxTotalFrames)
                {
                    dPadUp = false;
                }
            }

            if (dPadDown)
            {
                totalFramesLastDPADPushed++;
                if (totalFramesLastDPADPushed < maxTotalFrames)
                {
                    dPadDown = false;
                }
            }

            if (dPadUpTest || dPadUp)
            {
                if (OnDPADUpPressed != null)
                    OnDPADUpPressed();
            }

            if (dPadDownTest || dPadDown)
            {
                if (OnDPADDownPressed != null)
                    OnDPADDownPressed();
            }

            if((left || right || up || down) && OnMovingCursor != null)
            {
                OnMovingCursor();
            }

            // The quad follows the cursor even if no event handler is attached.
            planeComponent.SceneNode.Position = cursorPosition;
        }

        /// <summary>
        /// Hold counter for the D-pad Up/Down repeat in handleCursorInput.
        /// </summary>
        private int totalFramesLastDPADPushed;

        /// <summary>
        /// Moves the camera by the cursor's change since the last tracked point when the cursor
        /// leaves the margin box. Example on X: camera 0, margins 20, cursor moving from 15 to 22
        /// passes 20, so the camera moves by 7.
        /// </summary>
        private void checkCursorLimits()
        {
            bool movingCamera = false;
            bool cursorMoved = false;

            if (lastTrackedX != cursorPosition.X)
            {
                if (cursorPosition.X > position.X + MarginXRight)
                {
                    movingCamera = true;
                }
                else if (cursorPosition.X < position.X - MarginXLeft)
                {
                    movingCamera = true;
                }
            }

            if (movingCamera)
            {
                position.X += (cursorPosition.X - lastTrackedX);
                cursorMoved = true;
            }

            // Reset so the Y test decides the Y move on its own, separately from X.
            movingCamera = false;

            if (lastTrackedY != cursorPosition.Y)
            {
                if (cursorPosition.Y > position.Y + MarginYTop)
                {
                    movingCamera = true;
                }
                else if (cursorPosition.Y < position.Y - MarginYBottom)
                {
                    movingCamera = true;
                }
            }

            if (movingCamera)
            {
                position.Y += (cursorPosition.Y - lastTrackedY);
                cursorMoved = true;
            }

            // The tracked point is updated even when the camera stays still, so each frame
            // measures only that frame's movement.
            lastTrackedX = cursorPosition.X;
            lastTrackedY = cursorPosition.Y;

            //If the camera moved, the reticle should be moved too
            if(cursorMoved && OnMovingCursor != null)
            {
                OnMovingCursor();
            }
        }


        #endregion

        #region Update Functions

        /*When the Camera is FOLLOWING a Map Element, using Curves was the best approach*/
        private void updateFollowingMapElementMode(float elapsedTime)
        {
            // Rewrites the end key so the curve keeps aiming at the element if it moves. With
            // totalPoints 50, counters 0 to 50 are evaluated over 51 frames. On the 52nd frame the
            // mode switches to fixed, and that setup snaps the camera onto the element.
            if (mapElement != null)
            {
                curveX.Keys[curveX.Keys.Count - 1].Value = mapElement.MapPosition.x;
                curveY.Keys[curveY.Keys.Count - 1].Value = mapElement.MapPosition.y;

                if (curveCounter <= totalPoints)
                {
                    position.X = curveX.Evaluate(curveCounter);
                    position.Y = curveY.Evaluate(curveCounter);

                    curveCounter++;
                }
                else
                {
                    velocity = Vector3.Zero;
                    ChangeState(CameraManagerMode.FixedMapElement);
                }
            }
        }

        /*When the Camera is FOLLOWING a Player Pawn, using Curves was the best approach*/
        private void updateFollowingPlayerPawnMode(float elapsedTime)
        {
            // Needs playerPawn to have been set by a pawn mode setup; it is not null-checked here.
            // The end key gets the YCameraDistance offset, matching the fixed pawn mode.
            curveX.Keys[curveX.Keys.Count - 1].Value = playerPawn.MapPosition.x;
            curveY.Keys[curveY.Keys.Count - 1].Value = playerPawn.MapPosition.y + YCameraDistance;

            if (curveCounter <= totalPoints)
            {
                position.X = curveX.Evaluate(curveCounter);
                position.Y = curveY.Evaluate(curveCounter);

                curveCounter++;
            }
            else
            {
                velocity = Vector3.Zero;
                ChangeState(CameraManagerMode.FixedPlayerPawn);
            }
        }

        /// <summary>
        /// Locks the camera onto the element every frame; any velocity set by the Move methods is
        /// still added afterwards in setValues.
        /// </summary>
        private void updateFixedMapElementMode(float elapsedTime)
        {
            if (mapElement != null)
            {
                position.X = mapElement.MapPosition.x;
                position.Y = mapElement.MapPosition.y;
            }
        }

        /// <summary>
        /// X uses a dead zone. Example: camera at 100 with margins 20, and the pawn moving from 118
        /// to 125 passes 120, so the camera moves by 7 to 107.
        /// </summary>
        private void updateFixedPlayerPawnMode(float elapsedTime)
        {
            bool movingCamera = false;

            if (lastTrackedX != playerPawn.MapPosition.x)
            {
                if(playerPawn.MapPosition.x > position.X + MarginXRight)
                {
                    movingCamera = true;
                }
                else if(playerPawn.MapPosition.x < position.X - MarginXLeft)
                {
                    movingCamera = true;
                }

                if(movingCamera)
                {
                    position.X += (playerPawn.MapPosition.x - lastTrackedX);
                }

                movingCamera = false;
            }

            if(lastTrackedY != playerPawn.MapPosition.y)
            {
                // The Y test compares absolute values, with a bottom limit half the viewport
                // height in pixels below the camera plus MarginYBottom. Example: height 720,
                // camera Y 400, pawn at 200 gives |200| ≥ 90 and < 350, so it is inside and the
                // camera stays.
                var halfScreenHeight = Engine.Instance.GraphicsDevice.Viewport.Height/2.0f;
                var screenBottomEdge = position.Y - halfScreenHeight;
                var playerIsInside = Math.Abs(playerPawn.MapPosition.y) >= Math.Abs(screenBottomEdge + MarginYBottom) && Math.Abs(playerPawn.MapPosition.y) < Math.Abs(position.Y + MarginYTop);

                if (!playerIsInside)
                {
                    position.Y += (playerPawn.MapPosition.y - lastTrackedY);
                }
            }

            //We save the last position of the player pawn to be used next time
            lastTrackedX = playerPawn.MapPosition.x;
            lastTrackedY = playerPawn.MapPosition.y;
        }

        /// <summary>
        /// Order matters: camera input first syncs the tracked point after a pan, cursor input then
        /// moves only the cursor, and the limit check reacts to that cursor-only movement.
        /// </summary>
        private void updateEditorMode(float elapsedTime)
        {
            handleCameraInput(elapsedTime);
            handleCursorInput(elapsedTime);

            checkCursorLimits();
        }
        

		/// <summary>
		/// Brings each axis toward zero by Decceleration and clamps any overshoot. Example: 0.3 −
		/// 0.5 gives −0.2, which is set to 0; a velocity of 0 is left as it is.
		/// </summary>
		private void decreaseVelocity()
		{
			if (velocity.X > 0)
			{
				velocity.X -= this.Decceleration;

				if (velocity.X < 0)
					velocity.X = 0;
			}
			else
				if (velocity.X < 0)
				{
					velocity.X += this.Decceleration;

					if (velocity.X > 0)
						velocity.X = 0;
				}



			if (velocity.Y > 0)
			{
				velocity.Y -= this.Decceleration;

				if (velocity.Y < 0)
					velocity.Y = 0;
			}
			else
				if (velocity.Y < 0)
				{
					velocity.Y += this.Decceleration;

					if (velocity.Y > 0)
						velocity.Y = 0;
				}
		}
		#endregion

		#region Camera methods


		#region Movement Functions

		/// <summary>
		/// Scales the old velocity by elapsedTime and adds Acceleration. Example: 1.0 × 0.016 + 1.0
		/// = 1.016. setValues clamps the result, and every mode applies it.
		/// </summary>
		public void MoveUp(float elapsedTime)
		{
				velocity.Y = velocity.Y * elapsedTime + Acceleration;
		}

		public void MoveLeft(float elapsedTime)
		{
				velocity.X = velocity.X * elapsedTime - Acceleration;
		}

		public void MoveRight(float elapsedTime)
		{
				velocity.X = velocity.X * elapsedTime + Acceleration;
		}

		public void MoveDown(float elapsedTime)
		{
				velocity.Y = velocity.Y * elapsedTime - Acceleration;
		}

		#endregion


		#region Set Functions

		/// <summary>
		/// Free mode zeroes velocity on entry; after that only the Move methods change it, and it
		/// decays every frame.
		/// </summary>
		public void SetFreeMode()
		{
			ChangeState(CameraManagerMode.Free);
		}

		public void SetFocusOnPlayerMode()
		{
			ChangeState(CameraManagerMode.FollowingPlayerPawn);
		}

		/// <summary>
		/// Stores the target before ChangeState, because the following setup reads it to build the
		/// curve.
		/// </summary>
		public void SetFollowTo(MapElement mapElement)
		{
			this.mapElement = mapElement;
			ChangeState(CameraManagerMode.FollowingMapElement);
		}

		/// <summary>
		/// Moves only X/Y and keeps the current height and tracked point.
		/// </summary>
		public void SetInitialPosition(float x, float y)
		{
			position.X = x;
			position.Y = y;
		}

        public void SetDebugMode(bool debug)
        {
            debugMode = debug;
        }

        /// <summary>
        /// Moves Z by speed × elapsedTime toward newDistance and clamps at it. Example: Z 250,
        /// speed −100, elapsed 0.5 gives 200, which passes 220, so Z becomes 220 and the result is
        /// true. With speed 0 the downward branch is used.
        /// </summary>
        public bool SetDistance(float newDistance, float speed, float elapsedTime)
        {
            float newPositionZ = position.Z + speed * elapsedTime;
            bool distanceReached = false;

            if (speed > 0)
            {
                if (newPositionZ >= newDistance)
                {
                    newPositionZ = newDistance;
                    distanceReached = true;
                }
            }
            else
            {
                if (newPositionZ <= newDistance)
                {
                    newPositionZ = newDistance;
                    distanceReached = true;
                }
            }

            position.Z = newPositionZ;

            return distanceReached;
        }

        /// <summary>
        /// Also resets the tracked point, so the next limit check sees no cursor movement and does
        /// not shift the camera.
        /// </summary>
        public void SetCursorPosition(float x, float y)
        {
            position.X = x;
            position.Y = y;
            cursorPosition.X = x;
            cursorPosition.Y = y;
            lastTrackedX = x;
            lastTrackedY = y;
        }

        public void SetCursorVisibility(bool visible)
        {
            if(planeComponent != null)
            {
                planeComponent.SetVisible(visible, true);
            }
        }


		#endregion Set Functions

		#endregion Camera methods

        #region Utility Functions

        /// <summary>
        /// Registers the texture size and sprite UV parameters on the given plane's quad model. It
        /// has to run again for every newly created plane.
        /// </summary>
        private void createDynShaderParams(XMaterialPlaneComponent plane)
        {
            this.dynParam_SizeX = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeX");
            this.dynParam_SizeY = plane.QuadModel.DynamicShaderParameters.AddIntParam("TxSizeY");
            this.dynParam_SpriteUvs = plane.QuadModel.DynamicShaderParameters.AddVector4Param("SpriteUvs");
        }

        /// <summary>
        /// Pushes the fixed texture size and the current sprite UVs each frame; the values are
        /// passed by ref because of the Set signature.
        /// </summary>
        private void updateDynShaderParams()
        {
            // Send current Size and SpriteUVs
            textureWidth = DEBUG_TEXTURE_SIZE;
            textureHeight = DEBUG_TEXTURE_SIZE;
            this.dynParam_SizeX.Set(ref textureWidth);
            this.dynParam_SizeY.Set(ref textureHeight);
            this.dynParam_SpriteUvs.Set(ref spriteUvCoords);
        }

        #endregion
    }
}
