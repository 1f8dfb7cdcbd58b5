/*
 * Turns keyboard and gamepad input into commands for the controlled PlayerPawn on each update.
 * OnUpdate reads input into the movement flags, then packs them with any pending death jump into
 * one reused MoveCommand and sends it to the pawn. Escape or Start also sends a PauseCommand. The
 * pawn's auto-movement direction overrides player input. A freeze state with a timed release skips
 * input and movement, while camera mode toggling keeps running every update.
 */
using System.Xml.Serialization;
using Tomahawk.Runtime.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MelmeVan.Logic.Map;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Player;
using MelmeVan.Logic.Audio;

namespace MelmeVan.Logic.Pawns
{
    public class PlayerController : XLocalController
    {
        #region General parameters

        [XmlElement("Gravity")]
        public float Gravity = 98.0f;

        [XmlElement("JumpVelocity")]
        public float JumpVelocity = 100.0f;

        [XmlElement("MovingSpeed")]
        public float MovingSpeed = 25.0f;

        [XmlElement("SlidingSpeed")]
        public float SlidingSpeed = 2.0f;

        [XmlElement("CorrectionValue")]
        public float CorrectionValue = 1.0f;

        [XmlElement("UnfrozenTime")]
        public float UnfrozenTime = 1.5f;

        /// <summary>
        /// These are single command instances reused on every update. processMovement rewrites all
        /// four MoveCommand fields before each send.
        /// </summary>
        private PlayerPawn.MoveCommand moveCommand = new PlayerPawn.MoveCommand();
        private PlayerPawn.PauseCommand pauseCommand = new PlayerPawn.PauseCommand();

        private bool controlledByPlayer = true;
        
        #endregion

        #region Properties & Fields
        private bool frozen = false;
        public bool IsJumping { get { return bKeyJumping; } }
        public bool IsMovingLeft { get { return bKeyMovingLeft; } }
        public bool IsMovingRight { get { return bKeyMovingRight; } }

        /// <summary>
        /// Seconds left until a requested unfreeze takes effect; -1 means no countdown is running.
        /// </summary>
        private float unfrozenTimeLeft = -1;
        
        #endregion

        #region Private members

        /// <summary>
        /// bKeyJumping is kept between updates because processInput uses its previous value to
        /// decide the next one.
        /// </summary>
        bool bKeyMovingLeft, bKeyMovingRight, bKeyJumping;
        MelmeVanManager gameManager;
        #endregion

        #region Public members

        public bool ControlledByPlayer 
        {
            get { return controlledByPlayer ; }
            set { controlledByPlayer = value;  }
        }

        /// <summary>
        /// Setting true freezes at once and cancels any countdown. Setting false does not unfreeze
        /// immediately: it starts a countdown of UnfrozenTime seconds that OnUpdate runs down. For
        /// example, 1.5 s at about 0.0167 s per update is roughly 90 updates.
        /// </summary>
        public bool Frozen 
        {
            get { return frozen;  }
            set 
            {
                if (value)
                {
                    frozen = true;
                    unfrozenTimeLeft = -1;                                        
                }
                else
                {
                    unfrozenTimeLeft = UnfrozenTime;
                }
            }
        }

        bool isAlive = true;

        /// <summary>
        /// Set by SetDeathAnimPendant and cleared by the next processMovement, so the death jump
        /// reaches the pawn in a single MoveCommand.
        /// </summary>
        bool deathJumpPendant = false;

        /// <summary>
        /// Called by PlayerPawn.StartAutoMovement when the pawn starts dying. isAlive is not set
        /// back to true anywhere in this class.
        /// </summary>
        public void SetDeathAnimPendant()
        {
            deathJumpPendant = true;
            isAlive = false;
        }

        public bool IsAlive { get { return isAlive; } }

        
        #endregion

        #region Event handling

        protected override void OnInitialize()
        {
            base.OnInitialize();
                        
            // Looked up once here; input handling reads it for the panel and buy-scene checks, so
            // initialization must run before the first update.
            gameManager = (MelmeVanManager) XWorld.Instance.GetObject("MelmeVanManager");
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // While frozen, input is not read and no MoveCommand is sent, so the pawn keeps the
            // move flags the last command set.
            if (!frozen)
            {
                processInput(elapsedTime);
                processMovement(elapsedTime);
            }
            else
                if (unfrozenTimeLeft >= 0)
                {
                    unfrozenTimeLeft -= elapsedTime;

                    if (unfrozenTimeLeft <= 0)
                    {
                        unfrozenTimeLeft = -1;
                        frozen = false;
                    }
                }

            // Runs every update, frozen or not, using the camera flags left by the latest
            // processInput.
            processCameraMovement(elapsedTime);
        }

        bool cameraLeft;
        bool cameraRight;
        bool cameraUp;
        bool cameraDown;
        bool cameraChangeMode;
        bool debugCameraMode;

        private void processInput(float elapsedTime)
        {
            bool jumpKeyPressed = false;

            PlayerPawn pawn = ControlledPawn as PlayerPawn;

            InputManager inputManager;
            PlayerManager.Player player;

            inputManager = Engine.Instance.InputManager;
            player = Engine.Instance.PlayerManager.DefaultPlayer;

            // Stick deflections beyond ±0.2 count as moving, and keyboard and stick are combined
            // with OR.
            bKeyMovingLeft = inputManager.GetKeyboardIsDown(Keys.Left) || (inputManager.GetGamePadThumbsticks(player.GamepadIndex).Left.X < -0.2f);
            bKeyMovingRight = inputManager.GetKeyboardIsDown(Keys.Right) || (inputManager.GetGamePadThumbsticks(player.GamepadIndex).Left.X > 0.2f);
            jumpKeyPressed = inputManager.GetKeyboardIsDown(Keys.Up) || (inputManager.GetGamePadButtonState(player.GamepadIndex).A == ButtonState.Pressed);

            // Jump input is ignored while the game manager reports that a panel was recently
            // deactivated.
            if (jumpKeyPressed && gameManager.AnyPanelRecentlyDeactivated)
                jumpKeyPressed = false;

            // When control is taken from the player, all movement input is cleared. The
            // auto-movement checks below run afterwards and can still force a direction.
            if (!controlledByPlayer)
            {
                bKeyJumping = false;
                bKeyMovingLeft = false;
                bKeyMovingRight = false;
                jumpKeyPressed = false;
            }

            // Auto-movement Left or Right overrides input entirely, forcing that direction with no
            // jump. Die and None leave the input as read.
            if (pawn.AutoMovementDirection == PlayerPawn.AutoMovementDirections.Left)
            {
                bKeyJumping = false;
                bKeyMovingLeft = true;
                bKeyMovingRight = false;
                jumpKeyPressed = false;
            }

            if (pawn.AutoMovementDirection == PlayerPawn.AutoMovementDirections.Right)
            {
                bKeyJumping = false;
                bKeyMovingLeft = false;
                bKeyMovingRight = true;
                jumpKeyPressed = false;
            }

            // A jump is reported only if it was not reported on the previous update. Holding the
            // button therefore gives true, false, true on successive updates rather than true
            // every time.
            if (jumpKeyPressed && !bKeyJumping)
                bKeyJumping = true;
            else
                bKeyJumping = false;

            // The camera stick dead zone is ±0.1, smaller than the movement one.
            cameraDown = inputManager.GetKeyboardIsDown(Keys.S) || inputManager.GetGamePadThumbsticks(player.GamepadIndex).Right.Y < -0.1f;
            cameraUp = inputManager.GetKeyboardIsDown(Keys.W) || inputManager.GetGamePadThumbsticks(player.GamepadIndex).Right.Y > 0.1f;
            cameraLeft = inputManager.GetKeyboardIsDown(Keys.A) || inputManager.GetGamePadThumbsticks(player.GamepadIndex).Right.X < -0.1f;
            cameraRight = inputManager.GetKeyboardIsDown(Keys.D) || inputManager.GetGamePadThumbsticks(player.GamepadIndex).Right.X > 0.1f ;

            // These are edge-triggered key checks, unlike the held-key checks above. Left control
            // toggles the camera mode in processCameraMovement.
            cameraChangeMode = inputManager.TestKeyboardPressed(Keys.LeftControl);
            debugCameraMode = inputManager.TestKeyboardPressed(Keys.RightControl);

            if (inputManager.TestKeyboardPressed(Keys.Escape) ||
                inputManager.TestButtonPressed(player.GamepadIndex, InputManager.THGamePadButtons.Start))
            {
                // Pause is not sent while the buy scene is active.
                if (!gameManager.BuySceneActive)
                    this.SendCommand(pauseCommand);
            }
            
        }

        private void processMovement(float elapsedTime)
        {
            // Every field is overwritten here because moveCommand is one shared instance. The
            // death flag is cleared right after copying, so it goes out once.
            moveCommand.bJumped = bKeyJumping;
            moveCommand.bDeathJump = deathJumpPendant;
            deathJumpPendant = false;
            moveCommand.bIsMovingLeft = bKeyMovingLeft;
            moveCommand.bIsMovingRight = bKeyMovingRight;
            this.SendCommand(moveCommand);            
        }

        private void processCameraMovement(float elapsedTime)
        {
            // The camera manager is looked up by name on every update rather than cached.
            MapCameraManager cameraManager = XWorld.Instance.GetObject("MapCameraManager") as MapCameraManager;

            if (cameraChangeMode)
            {
                // Toggles between the two modes: any mode other than Free switches to Free, and
                // Free switches to focus-on-player.
                if (cameraManager.CurrentMode != MapCameraManager.CameraManagerMode.Free)
                {
                    Engine.Instance.DebugConsole.WriteLine("CAMERA MODE: FREE");

                    cameraManager.SetFreeMode();
                }
                else
                {
                    Engine.Instance.DebugConsole.WriteLine("CAMERA MODE: FIXED");

                    cameraManager.SetFocusOnPlayerMode();
                }
            }
       
        }

        #endregion
    }
}
