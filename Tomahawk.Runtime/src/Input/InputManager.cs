/*
 * Keeps the latest and the previous snapshot of the keyboard and of four gamepads, so every edge
 * test compares the two. Update must run once per frame before the queries. Queries asked again in
 * the same update give the same answers. While detection mode is on, Update also reads every pad
 * and then looks for a first press to raise PlayerDetected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Tomahawk.Runtime.Input
{
    /// <summary>
    /// Reads the keyboard and the four gamepads once per update. A gamepad is read only once its
    /// processing is activated (or while players are being detected); the others report nothing
    /// pressed. "Pressed" tests are true when the key or button is down now and was up in the
    /// previous update.
    /// </summary>
    public class InputManager
    {
        #region Enumerations

        /// <summary>
        /// Each value is the matching XNA Buttons flag, so isPressed can cast it straight back to
        /// Buttons.
        /// </summary>
        public enum THGamePadButtons
        {
            A = (int)Buttons.A,
            B = (int)Buttons.B,
            X = (int)Buttons.X,
            Back = (int)Buttons.Back,
            Start = (int)Buttons.Start,
            LeftShoulder = (int)Buttons.LeftShoulder,
            RightShoulder = (int)Buttons.RightShoulder,
            LeftStick = (int)Buttons.LeftStick,
            RightTrigger = (int)Buttons.RightTrigger,
        }

        public enum THDPadKeys
        {
            Up = (int)Buttons.DPadUp,
            Down = (int)Buttons.DPadDown,
            Left = (int)Buttons.DPadLeft,
            Right = (int)Buttons.DPadRight,
        }

        public enum AnalogSticks
        {
            Left,
            Right,
        }

        public enum AnalogStickDigitalDirections
        {
            Up,
            Down,
            Left,
            Right,
        }

        #endregion

        #region Fields

        /// <summary>
        /// How far a stick must lean for a digital direction.
        /// </summary>
        private const float StickThreshold = 0.5f;

        /// <summary>
        /// Sizes the state arrays; the PlayerIndex values One to Four cast to 0 to 3, which index
        /// them.
        /// </summary>
        private const int MaxGamePads = 4;

        private KeyboardState currentKeyboard;
        private KeyboardState previousKeyboard;
        private GamePadState[] currentGamePads = new GamePadState[MaxGamePads];
        private GamePadState[] previousGamePads = new GamePadState[MaxGamePads];
        /// <summary>
        /// Indexed by PlayerIndex; all false at first, so no pad is read until activated or
        /// detection starts.
        /// </summary>
        private bool[] activeGamePads = new bool[MaxGamePads];
        private bool detectingPlayers;

        #endregion

        #region Events and properties

        /// <summary>
        /// Raised in detection mode when a player presses a key or Start or A on a gamepad.
        /// </summary>
        public event PlayerDetectionDelegate PlayerDetected;

        public bool VibrationEnabled { get; set; }

        #endregion

        #region Update

        /// <summary>
        /// Reads the keyboard and the gamepads.
        /// </summary>
        public void Update(float elapsedTime)
        {
            // Shifting before reading is what makes the pressed tests work. In the first update
            // previous is the default state, so a key already held then counts as pressed once.
            this.previousKeyboard = this.currentKeyboard;
            this.currentKeyboard = Keyboard.GetState();
            for (int i = 0; i < MaxGamePads; i++)
            {
                this.previousGamePads[i] = this.currentGamePads[i];
                // An unread pad gets an empty state, so every test and getter reports nothing down
                // for it.
                this.currentGamePads[i] = (this.activeGamePads[i] || this.detectingPlayers) ? GamePad.GetState((PlayerIndex)i) : new GamePadState();
            }

            // Runs after the new states are stored, so detection sees this update's presses.
            if (this.detectingPlayers)
            {
                this.detectPlayer();
            }
        }

        /// <summary>
        /// Turns the reading of a gamepad on or off.
        /// </summary>
        public void ActivateKeypadProcessing(PlayerIndex padIndex, bool active)
        {
            // A pad activated while a button is held reads that button as pressed on its first
            // update, since its previous state is the empty one.
            this.activeGamePads[(int)padIndex] = active;
        }

        #endregion

        #region Player detection

        public void StartPlayerDetectionMode()
        {
            this.detectingPlayers = true;
        }

        public void EndPlayerDetectionMode()
        {
            this.detectingPlayers = false;
        }

        /// <summary>
        /// At most one PlayerDetected is raised per update. Gamepads are checked first, in index
        /// order, so pad Two pressing Start wins over a key pressed in the same update. Detection
        /// stays on until EndPlayerDetectionMode, so later presses raise more events.
        /// </summary>
        private void detectPlayer()
        {
            for (int i = 0; i < MaxGamePads; i++)
            {
                PlayerIndex padIndex = (PlayerIndex)i;
                if (this.TestButtonPressed(padIndex, THGamePadButtons.Start) || this.TestButtonPressed(padIndex, THGamePadButtons.A))
                {
                    this.raisePlayerDetected(padIndex, false);
                    return;
                }
            }

            // Any key counts, and a keyboard player is always reported as PlayerIndex.One with the
            // keyboard flag set.
            foreach (Keys key in this.currentKeyboard.GetPressedKeys())
            {
                if (this.previousKeyboard.IsKeyUp(key))
                {
                    this.raisePlayerDetected(PlayerIndex.One, true);
                    return;
                }
            }
        }

        private void raisePlayerDetected(PlayerIndex padIndex, bool isKeyboardActivated)
        {
            if (this.PlayerDetected != null)
            {
                this.PlayerDetected(padIndex, isKeyboardActivated);
            }
        }

        #endregion

        #region Queries

        public bool TestButtonPressed(PlayerIndex padIndex, THGamePadButtons button)
        {
            return this.isPressed((int)padIndex, (Buttons)button);
        }

        public bool TestDPadButtonPressed(PlayerIndex padIndex, THDPadKeys key)
        {
            return this.isPressed((int)padIndex, (Buttons)key);
        }

        /// <summary>
        /// Edge-triggered like the button tests. For example, a left stick Y of 0.4 last update and
        /// 0.6 now gives Up true once; if it stays at 0.6, the next update gives false.
        /// </summary>
        public bool TestAnalogStickDigitalDirection(PlayerIndex padIndex, AnalogSticks stick, AnalogStickDigitalDirections direction)
        {
            int i = (int)padIndex;
            return isLeaning(this.currentGamePads[i], stick, direction) && !isLeaning(this.previousGamePads[i], stick, direction);
        }

        public bool TestKeyboardPressed(Keys key)
        {
            return this.currentKeyboard.IsKeyDown(key) && this.previousKeyboard.IsKeyUp(key);
        }

        public bool GetKeyboardIsDown(Keys key)
        {
            return this.currentKeyboard.IsKeyDown(key);
        }

        /// <summary>
        /// The four getters return this update's raw state, not an edge, and are all empty for a
        /// pad that is not being read.
        /// </summary>
        public GamePadButtons GetGamePadButtonState(PlayerIndex padIndex)
        {
            return this.currentGamePads[(int)padIndex].Buttons;
        }

        public GamePadDPad GetGamePadDPad(PlayerIndex padIndex)
        {
            return this.currentGamePads[(int)padIndex].DPad;
        }

        public GamePadThumbSticks GetGamePadThumbsticks(PlayerIndex padIndex)
        {
            return this.currentGamePads[(int)padIndex].ThumbSticks;
        }

        public GamePadTriggers GetGamePadTriggers(PlayerIndex padIndex)
        {
            return this.currentGamePads[(int)padIndex].Triggers;
        }

        private bool isPressed(int padIndex, Buttons button)
        {
            return this.currentGamePads[padIndex].IsButtonDown(button) && this.previousGamePads[padIndex].IsButtonUp(button);
        }

        /// <summary>
        /// The comparisons are strict, so a value of exactly 0.5 does not lean. The default branch
        /// handles Right.
        /// </summary>
        private static bool isLeaning(GamePadState state, AnalogSticks stick, AnalogStickDigitalDirections direction)
        {
            Vector2 value = (stick == AnalogSticks.Left) ? state.ThumbSticks.Left : state.ThumbSticks.Right;
            switch (direction)
            {
                case AnalogStickDigitalDirections.Up:
                    return value.Y > StickThreshold;
                case AnalogStickDigitalDirections.Down:
                    return value.Y < -StickThreshold;
                case AnalogStickDigitalDirections.Left:
                    return value.X < -StickThreshold;
                default:
                    return value.X > StickThreshold;
            }
        }

        #endregion
    }
}
