/*
 * A UI scene root control that indexes every nested control by UIName, generating names for
 * unnamed ones and throwing DuplicatedUIName when two names clash. Initialization builds the
 * index, clears focus references that name no indexed control, then connects the timeline to name
 * lookup and focuses the first focusable control. Each update advances the timeline and, depending
 * on InputConfig, activation state and a short grace period after activation, reads keyboard and
 * gamepad input to move focus along each control's Up, Down, Left and Right references or to
 * activate it. Focus changes, navigation and activation are reported through OnAudioEvent for
 * subclasses to handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TR =Tomahawk.Runtime;
using TRL = Tomahawk.Runtime;
using TRI = Tomahawk.Runtime.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace Tomahawk.Runtime.Logic.UI
{
    public class XUIScene:
        XUIControl
    {

        /// <summary>
        /// Canvas layer read from the "layer" XML attribute; stays Canvas1 when the attribute is
        /// absent.
        /// </summary>
        [XmlAttribute("layer")]
        public TRL.Canvas.CanvasManager.CanvasLayers  CanvasLayer = TRL.Canvas.CanvasManager.CanvasLayers.Canvas1;

        /// <summary>
        /// Read from the "Timeline" element; OnAfterInitialize initializes it and gives it name
        /// lookup, OnUpdate advances it and OnBeforeDestroy destroys it.
        /// </summary>
        [XmlElement("Timeline")]

        public Tomahawk.Runtime.Timeline.Timeline Timeline = new Tomahawk.Runtime.Timeline.Timeline();

        /// <summary>
        /// Name-to-control index over the scene's nested controls; lookups, focus-reference checks,
        /// first focus and destruction all go through it.
        /// </summary>
        private Dictionary<string, XUIControl> controlDictionary;

        /// <summary>
        /// Input starts disabled, with no keyboard and no player filter, so a scene reads no input
        /// unless its XML or code turns it on. The four pad slots start inactive as default
        /// structs, so processGamepadsInput can loop over them before initializeKeypadInput has
        /// run.
        /// </summary>
        public XUIScene()
            : base()
        {
            this.controlDictionary = new Dictionary<string, XUIControl>();
            this.InputConfig.Enabled = false;
            this.InputConfig.Keyboard = false;
            this.InputConfig.Player = PlayerInputFilter.None;
            this.gamePadList = new PlayerGamePad[4];
        }

        /// <summary>
        /// Find all children control and index them recursively.
        /// </summary>
        /// <param name="startControl"></param>
        private void indexChildControls(XUIControl startControl)
        {
            // Explicitly named children are indexed in a first pass, so their names are already in
            // the dictionary when the second pass generates names and autogenerateName steps past
            // them.
            foreach (XUIControl control in startControl.ChildControls)
            {
                if (control.UIName != null && control.UIName != "")
                    this.addToControlDictionary(control);
            }

            // Second pass: name each remaining child, then index it; addToControlDictionary walks
            // that child's subtree.
            foreach (XUIControl control in startControl.ChildControls)
            {
                if (control.UIName == null || control.UIName == "")
                {
                    this.autogenerateName(control);
                    this.addToControlDictionary(control);
                }
            }
        }

        /// <summary>
        /// Indexes the control and its direct children, then calls indexChildControls on each
        /// child, which indexes the grandchildren through this method again, so the two methods
        /// alternate down the tree. A missing name is generated before Add, so no entry is keyed by
        /// an empty name.
        /// </summary>
        private void addToControlDictionary(XUIControl control)
        {
            try
            {

                if (control.UIName == null || control.UIName == "")
                    this.autogenerateName(control);

                // Dictionary.Add throws ArgumentException on an existing key; the catch below
                // rethrows it as DuplicatedUIName built from this scene and the control given to
                // this call.
                controlDictionary.Add(control.UIName, control);

                // iterate the children control and add it to the control dictionary
                foreach (XUIControl child in control.ChildControls)
                {
                    if (child.UIName == null || child.UIName == "")
                        this.autogenerateName(child);

                    controlDictionary.Add(child.UIName, child);

                    // continue search for more childrens
                    this.indexChildControls(child);
                }
            }
            catch (ArgumentException)
            {
                throw new DuplicatedUIName(this, control);
            }
        }

        /// <summary>
        /// Removes a control and its whole subtree from the index, as addToControlDictionary adds
        /// them.
        /// </summary>
        private void removeFromControlDictionary(XUIControl control)
        {
            // Dictionary.Remove returns false instead of throwing for a name that is not present,
            // and the recursion visits every descendant, so the whole subtree is removed from the
            // index.
            this.controlDictionary.Remove(control.UIName);
            foreach (XUIControl child in control.ChildControls)
                this.removeFromControlDictionary(child);
        }

        #region Control Name Dictionary

        /// <summary>
        /// Automatic generates a unique name for a control
        /// </summary>
        /// <param name="control"></param>
        internal void autogenerateName(XUIObject control)
        {
            bool foundName = false;
            string name = "";
            while (!foundName)
            {
                // Example: a control whose type is named Label, with the counter at 7, gets
                // "Label_007"; the "000" format pads to at least three digits, so 1234 gives
                // "Label_1234".
                name = String.Format("{0}_{1}",
                    control.GetType().Name,
                    XUIScene.autogeneratedNameCounter.ToString("000"));

                // if the name does not exist on the control dictionary 
                if (!this.controlDictionary.Keys.Contains(name))
                    foundName = true;

                // Advances on every attempt, including the one that succeeds, so the next call
                // starts past the name just taken.
                XUIScene.autogeneratedNameCounter++;
            }

            // Only the name is set here; indexing is left to the caller.
            control.UIName = name;
        }

        /// <summary>
        /// Static, so all scenes share one counter for the life of the program, while uniqueness is
        /// checked only against the calling scene's dictionary.
        /// </summary>
        private static int autogeneratedNameCounter = 0;

        #endregion

        #region Focus References

        /// <summary>
        /// Recurses into children first, then checks the four focus references of each
        /// XUIPlaceableControl against the index; OnInitialize calls it after indexing so that
        /// every name can be resolved. A reference naming no indexed control causes a console
        /// warning and is cleared to empty, which navigation treats as having no neighbour in that
        /// direction.
        /// </summary>
        internal void checkFocusRenferences(XUIControl control)
        {
            foreach (XUIControl child in control.ChildControls)
            {
                this.checkFocusRenferences(child);
            }

            XUIPlaceableControl placeableControl = control as XUIPlaceableControl;
            if (placeableControl != null)
            {
                // Null or empty means there is no neighbour downward, so nothing needs checking.
                if (placeableControl.FocusReferences.Down != null && placeableControl.FocusReferences.Down != "")
                {
                    XUIControl referencedControl = null;
                    if (!controlDictionary.TryGetValue(placeableControl.FocusReferences.Down, out referencedControl))
                    {
                        string message = string.Format("Control '{0}' not found, on focus references in control '{1}', on scene '{2}'",
                            placeableControl.FocusReferences.Down, 
                            placeableControl.UIName,
                            UIName);
                        Engine.Instance.DebugConsole.Warn (message);

                        // Cleared so later navigation skips the lookup for this direction instead
                        // of searching for the unknown name again.
                        placeableControl.FocusReferences.Down = "";
                    }
                }

                if (placeableControl.FocusReferences.Up != null && placeableControl.FocusReferences.Up != "")
                {
                    XUIControl referencedControl = null;
                    if (!controlDictionary.TryGetValue(placeableControl.FocusReferences.Up, out referencedControl))
                    {
                        string message = string.Format("Control '{0}' not found, on focus references in control '{1}', on scene '{2}'",
                            placeableControl.FocusReferences.Up,
                            placeableControl.UIName,
                            UIName);
                        Engine.Instance.DebugConsole.Warn(message);

                        placeableControl.FocusReferences.Up = "";
                    }
                }

                // Left is also FocusNavigatePrev's first choice, checked the same way.
                if (placeableControl.FocusReferences.Left != null && placeableControl.FocusReferences.Left != "")
                {
                    XUIControl referencedControl = null;
                    if (!controlDictionary.TryGetValue(placeableControl.FocusReferences.Left, out referencedControl))
                    {
                        string message = string.Format("Control '{0}' not found, on focus references in control '{1}', on scene '{2}'",
                            placeableControl.FocusReferences.Left,
                            placeableControl.UIName,
                            UIName);
                        Engine.Instance.DebugConsole.Warn(message);

                        placeableControl.FocusReferences.Left = "";
                    }
                }

                // Right is also FocusNavigateNext's first choice, checked the same way.
                if (placeableControl.FocusReferences.Right != null && placeableControl.FocusReferences.Right != "")
                {
                    XUIControl referencedControl = null;
                    if (!controlDictionary.TryGetValue(placeableControl.FocusReferences.Right, out referencedControl))
                    {
                        string message = string.Format("Control '{0}' not found, on focus references in control '{1}', on scene '{2}'",
                            placeableControl.FocusReferences.Right,
                            placeableControl.UIName,
                            UIName);
                        Engine.Instance.DebugConsole.Warn(message);

                        placeableControl.FocusReferences.Right = "";
                    }
                }

            }
        }

        #endregion

        /// <summary>
        /// On a miss TryGetValue leaves result null, so an unknown name returns null and writes a
        /// warning; callers such as navigation and the timeline lookup receive that null.
        /// </summary>
        public XUIControl GetControlByName(string controlName)
        {
            XUIControl result = null;

            this.controlDictionary.TryGetValue(controlName, out result);

            if (result == null)
                Engine.Instance.DebugConsole.Warn(
                    "Control not found on UIScene: " + controlName);

            return result;
        }


        /// <summary>
        /// Keeps the index in step with controls added later; the new control's whole subtree is
        /// indexed, and a name clash throws DuplicatedUIName.
        /// </summary>
        protected override void OnControlAddded(XUIControl control)
        {
            base.OnControlAddded(control);
            this.addToControlDictionary(control);
        }

        /// <summary>
        /// Removes the control and all of its descendants from the index after the base class has
        /// handled the removal.
        /// </summary>
        protected override void OnControlRemoved(XUIControl control)
        {
            base.OnControlRemoved(control);
            this.removeFromControlDictionary(control);
        }

        /// <summary>
        /// Adds an specific control to the controlDictionary. This is used for cross scene access
        /// to controls
        /// </summary>
        /// <param name="control">Control to index in the control dictionary</param>
        public void IndexControl(XUIControl control)
        {
            // Uses the same path as added children, so the control's subtree is indexed as well
            // and a duplicate name throws.
            this.addToControlDictionary(control);
        }

        #region Initialize

        /// <summary>
        /// Indexing must come before checkFocusRenferences, which resolves names against the index.
        /// Gamepad slots are filled only when a player filter is set; otherwise the inactive slots
        /// from the constructor remain.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            indexChildControls(this);
            this.checkFocusRenferences(this);

            UpdateRequired = true;            

            if (this.InputConfig.Player != PlayerInputFilter.None)
                this.initializeKeypadInput();

        }

        /// <summary>
        /// Handed to the timeline as its FindTargetObject delegate, so timeline targets are
        /// resolved by UIName, and an unknown name yields null plus a console warning.
        /// </summary>
        private  object FindTargetObject(string name)
        {
            return this.GetControlByName(name);
        }

        /// <summary>
        /// The timeline is initialized before it is connected to name lookup. Focus is cleared
        /// directly, without calling Unfocus on any earlier control, before FocusFirstControl picks
        /// a starting control.
        /// </summary>
        protected override void OnAfterInitialize()
        {
            base.OnAfterInitialize();
            this.Timeline.Initialize();
            this.Timeline.Connect(new Tomahawk.Runtime.Timeline.Timeline.FindTargetObject(FindTargetObject));

            this.focusedControl = null;
            this.FocusFirstControl();
        }

        #endregion

        #region Update

        /// <summary>
        /// Per frame: timeline first, then input, then the deactivation countdown. Example: with
        /// 0.2 s left and 0.05 s frames, RecentlyDeactivated stays true for four updates, and then
        /// the clamp sets it to exactly 0.
        /// </summary>
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            this.Timeline.Update(elapsedTime);

            this.processInput(elapsedTime);


            if (this.recentlyDeactivated > 0)
            {
                this.recentlyDeactivated -= elapsedTime;
                if (this.recentlyDeactivated < 0)
                    this.recentlyDeactivated = 0;
            }
        }

        #endregion

        #region Activation

        private bool active = true;
        public bool Active { get { return this.active; } }

        /// <summary>
        /// Seconds left in which input is ignored after activation; it is counted down only inside
        /// processInput.
        /// </summary>
        private float recentlyActivated = 0;
        /// <summary>
        /// Length in seconds of both the activation and the deactivation windows.
        /// </summary>
        private float recentActivationDuration = 0.2f;

        /// <summary>
        /// Seconds left in the window after deactivation, counted down in OnUpdate whatever the
        /// input settings are; the clamp to 0 is what makes RecentlyDeactivated turn false.
        /// </summary>
        private float recentlyDeactivated = 0;
        public bool RecentlyDeactivated { get { return this.recentlyDeactivated != 0; } }

        protected bool RecentlyActivated { get { return this.recentlyActivated != 0; } }

        /// <summary>
        /// The grace period starts before OnActivate runs, so input is ignored for 0.2 s after
        /// activation.
        /// </summary>
        public void Activate()
        {
            this.active = true;
            this.recentlyActivated = this.recentActivationDuration;
            this.OnActivate();
        }

        protected virtual void OnActivate()
        {
        }

        /// <summary>
        /// While the scene is inactive, processInput reads no input and keeps recentlyActivated at
        /// full length, so a later activation always gets the full grace period.
        /// </summary>
        public void Deactivate()
        {
            this.active = false;
            this.recentlyDeactivated = this.recentActivationDuration;
            this.OnDeactivate();
        }

        protected virtual void OnDeactivate()
        {

        }

        /// <summary>
        /// Ends the deactivation window at once, making RecentlyDeactivated false.
        /// </summary>
        public void RecentlyDeactivatedReset()
        {
            this.recentlyDeactivated = 0;
        }

        #endregion
        
        #region Control Input

        /// <summary>
        /// Does nothing while input is disabled, including the grace countdown. For an active
        /// scene, each frame either reads input or, while grace time remains, only counts it down;
        /// for example, 0.2 s at 1/60 s per frame skips about 12 frames. For an inactive scene the
        /// grace period is reset to full.
        /// </summary>
        private void processInput(float elapsedTime)
        {
            if (this.InputConfig.Enabled)
            {
                if (this.active)
                {
                    if (!this.RecentlyActivated)
                    {
                        // Keyboard and gamepads are handled separately, so both may move focus in
                        // the same frame.
                        if (this.InputConfig.Keyboard)
                            this.processKeyboardInput(elapsedTime);

                        if (this.InputConfig.Player != PlayerInputFilter.None)
                            this.processGamepadsInput(elapsedTime);
                    }
                    else
                    {
                        this.recentlyActivated -= elapsedTime;
                        if (this.recentlyActivated < 0)
                            this.recentlyActivated = 0;
                    }
                }
                else
                {
                    this.recentlyActivated = this.recentActivationDuration;
                }
            }
        }

        #endregion

        #region Focus management

        /// <summary>
        /// Control with focus
        /// </summary>
        private XUIPlaceableControl focusedControl;

        #endregion


        #region Gampad and Player Filtering

        /// <summary>
        /// Rebuilds the four slots from the player filter. Master takes the default player; Any
        /// maps logged players One to Four onto slots 0 to 3; One to Four put only that player in
        /// slot 0. A missing player leaves its slot inactive. Each filled slot stores that player's
        /// GamepadIndex, which is the pad processGamepadsInput polls.
        /// </summary>
        protected void initializeKeypadInput()
        {
            this.gamePadList = new PlayerGamePad[4];
            for (int i = 0; i < 4; i++)
                gamePadList[i].Active = false;

            TRL.Player.PlayerManager.Player ply;

            switch (this.InputConfig.Player)
            {
                // default shares the None case, so an unlisted filter value leaves every slot
                // inactive.
                default:
                case PlayerInputFilter.None:
                    break;
                case PlayerInputFilter.Master:
                    if (Engine.Instance.PlayerManager.DefaultPlayer == null)
                    {
                        Engine.Instance.DebugConsole.Warn("No Master player is defined for scene input!");
                    }
                    else
                    {
                        this.gamePadList[0].Active = true;
                        this.gamePadList[0].Player = Engine.Instance.PlayerManager.DefaultPlayer;
                        this.gamePadList[0].GamePadIndex = Engine.Instance.PlayerManager.DefaultPlayer.GamepadIndex;
                    }
                    break;
                case PlayerInputFilter.Any:
                    // TryGetValue sets ply to null when that index has no logged player, so each
                    // null check also covers a missing key; the same variable is reused for every
                    // index.
                    Engine.Instance.PlayerManager.LogedPlayers.TryGetValue(PlayerIndex.One, out ply);
                    if (ply != null)
                    {
                        this.gamePadList[0].Active = true;
                        this.gamePadList[0].Player = ply;
                        this.gamePadList[0].GamePadIndex = ply.GamepadIndex;
                    }

                    Engine.Instance.PlayerManager.LogedPlayers.TryGetValue(PlayerIndex.Two, out ply);
                    if (ply != null)
                    {
                        this.gamePadList[1].Active = true;
                        this.gamePadList[1].Player = ply;
                        this.gamePadList[1].GamePadIndex = ply.GamepadIndex;
                    }

                    Engine.Instance.PlayerManager.LogedPlayers.TryGetValue(PlayerIndex.Three, out ply);
                    if (ply != null)
                    {
                        this.gamePadList[2].Active = true;
                        this.gamePadList[2].Player = ply;
                        this.gamePadList[2].GamePadIndex = ply.GamepadIndex;
                    }

                    Engine.Instance.PlayerManager.LogedPlayers.TryGetValue(PlayerIndex.Four, out ply);
                    if (ply != null)
                    {
                        this.gamePadList[3].Active = true;
                        this.gamePadList[3].Player = ply;
                        this.gamePadList[3].GamePadIndex = ply.GamepadIndex;
                    }

                    break;
                case PlayerInputFilter.One:
                    {
                        // Single-player filters always fill slot 0 and leave the other three slots
                        // inactive.
                        Engine.Instance.PlayerManager.LogedPlayers.TryGetValue(PlayerIndex.One, out ply);
                        if (ply != null)
                        {
                            this.gamePadList[0].Active = true;
                            this.gamePadList[0].Player = ply;
                            this.gamePadList[0].GamePadIndex = ply.GamepadIndex;
                        }
                        break;
                    }
                case PlayerInputFilter.Two:
                    {
                        Engine.Instance.PlayerManager.LogedPlayers.TryGetValue(PlayerIndex.Two, out ply);
                        if (ply != null)
                        {
                            this.gamePadList[0].Active = true;
                            this.gamePadList[0].Player = ply;
                            this.gamePadList[0].GamePadIndex = ply.GamepadIndex;
                        }
                        break;
                    }
                case PlayerInputFilter.Three:
                    {
                        Engine.Instance.PlayerManager.LogedPlayers.TryGetValue(PlayerIndex.Three, out ply);
                        if (ply != null)
                        {
                            this.gamePadList[0].Active = true;
                            this.gamePadList[0].Player = ply;
                            this.gamePadList[0].GamePadIndex = ply.GamepadIndex;
                        }
                        break;
                    }
                case PlayerInputFilter.Four:
                    {
                        Engine.Instance.PlayerManager.LogedPlayers.TryGetValue(PlayerIndex.Four, out ply);
                        if (ply != null)
                        {
                            this.gamePadList[0].Active = true;
                            this.gamePadList[0].Player = ply;
                            this.gamePadList[0].GamePadIndex = ply.GamepadIndex;
                        }
                        break;
                    }

            }
        }


        /// <summary>
        /// Polls each active slot on its stored GamePadIndex. The D-pad and the left stick map the
        /// same way: Left goes to previous, Right to next, and Up and Down follow their own
        /// references. Horizontal moves need CanNavigateHorizontally and vertical moves need
        /// CanNavigateVertically. Several pads, or the D-pad and stick of one pad, can each move
        /// focus in the same frame; foreach works on copies of the structs, which are only read
        /// here.
        /// </summary>
        private void processGamepadsInput(float elapsedTime)
        {
            foreach (PlayerGamePad gamepad in this.gamePadList)
            {
                if (gamepad.Active)
                {
                    TRI.InputManager inputMgr = Engine.Instance.InputManager;

                    if (inputMgr.TestDPadButtonPressed(gamepad.GamePadIndex, TRI.InputManager.THDPadKeys.Left))
                        if (this.focusedControl != null)
                            if (this.focusedControl.CanNavigateHorizontally)
                                this.FocusNavigatePrev(this.focusedControl);

                    if (inputMgr.TestDPadButtonPressed(gamepad.GamePadIndex, TRI.InputManager.THDPadKeys.Right))
                        if (this.focusedControl != null)
                            if (this.focusedControl.CanNavigateHorizontally)
                                this.FocusNavigateNext(this.focusedControl);

                    if (inputMgr.TestDPadButtonPressed(gamepad.GamePadIndex, TRI.InputManager.THDPadKeys.Down))
                        if (this.focusedControl != null)
                            if (this.focusedControl.CanNavigateVertically)
                                this.FocusNavigateDown(this.focusedControl);

                    if (inputMgr.TestDPadButtonPressed(gamepad.GamePadIndex, TRI.InputManager.THDPadKeys.Up))
                        if (this.focusedControl != null)
                            if (this.focusedControl.CanNavigateVertically)
                                this.FocusNavigateUp(this.focusedControl);


                    if (inputMgr.TestAnalogStickDigitalDirection (gamepad.GamePadIndex
                        , TRI.InputManager.AnalogSticks.Left
                        , TR.Input.InputManager.AnalogStickDigitalDirections.Left))
                        if (this.focusedControl != null)
                            if (this.focusedControl.CanNavigateHorizontally)
                                this.FocusNavigatePrev(this.focusedControl);

                    if (inputMgr.TestAnalogStickDigitalDirection (gamepad.GamePadIndex
                        , TRI.InputManager.AnalogSticks.Left
                        , TRI.InputManager.AnalogStickDigitalDirections.Right))
                        if (this.focusedControl != null)
                            if (this.focusedControl.CanNavigateHorizontally)
                                this.FocusNavigateNext(this.focusedControl);

                    if (inputMgr.TestAnalogStickDigitalDirection (gamepad.GamePadIndex
                        , TRI.InputManager.AnalogSticks.Left
                        , TRI.InputManager.AnalogStickDigitalDirections.Down))
                        if (this.focusedControl != null)
                            if (this.focusedControl.CanNavigateVertically)
                                this.FocusNavigateDown(this.focusedControl);

                    if (inputMgr.TestAnalogStickDigitalDirection (gamepad.GamePadIndex
                        , TRI.InputManager.AnalogSticks.Left
                        , TRI.InputManager.AnalogStickDigitalDirections.Up))
                        if (this.focusedControl != null)
                            if (this.focusedControl.CanNavigateVertically)
                                this.FocusNavigateUp(this.focusedControl);

                    
                    // The audio event is raised before UserActivate, so the sound hook sees the
                    // control before its activation runs.
                    if (inputMgr.TestButtonPressed(gamepad.GamePadIndex, TRI.InputManager.THGamePadButtons.A))
                        if (this.focusedControl != null)
                            if (this.focusedControl.CanActivate)
                            {
                                this.raiseAudioEvent((int)AudioEvents.ActivableControlActivated, this.focusedControl);
                                this.focusedControl.UserActivate();
                            }

                }
            }

        }

        /// <summary>
        /// Arrow keys follow the same mapping as the gamepad, and Enter plays the part of the A
        /// button.
        /// </summary>
        private void processKeyboardInput(float elapsedTime)
        {
            TRI.InputManager inputMgr = Engine.Instance.InputManager;
            
            if (inputMgr.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Left))
                if (this.focusedControl != null)
                    if (this.focusedControl.CanNavigateHorizontally)
                        this.FocusNavigatePrev(this.focusedControl);

            if (inputMgr.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Right))
                if (this.focusedControl != null)
                    if (this.focusedControl.CanNavigateHorizontally)
                            this.FocusNavigateNext(this.focusedControl);

            if (inputMgr.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Up))
                if (this.focusedControl != null)
                    if (this.focusedControl.CanNavigateVertically)
                        this.FocusNavigateUp(this.focusedControl);

            if (inputMgr.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Down))
                if (this.focusedControl != null)
                    if (this.focusedControl.CanNavigateVertically)
                            this.FocusNavigateDown(this.focusedControl);

            if (inputMgr.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Enter))
                if (this.focusedControl != null)
                    if (this.focusedControl.CanActivate)
                    {
                        this.raiseAudioEvent((int)AudioEvents.ActivableControlActivated, this.focusedControl);
                        this.focusedControl.UserActivate();
                    }

        }
        #endregion

        /// <summary>
        /// Focuses the first control that implements XUIPlaceableControl			
        /// </summary>
        private void FocusFirstControl()
        {
            // Takes the first control in the dictionary's enumeration order that is an
            // XUIPlaceableControl with CanHaveFocus; the flag skips the remaining entries instead
            // of breaking out. If no control qualifies, nothing is focused and the input handlers
            // ignore navigation because they check for a null focused control.
            bool done = false;

            foreach (XUIControl control in this.controlDictionary.Values)
            {
                if (!done)
                {
                    XUIPlaceableControl placeableControl = control as XUIPlaceableControl;
                    if (placeableControl != null && placeableControl.CanHaveFocus)
                    {
                        placeableControl.Focus(false);

                        done = true;
                    }
                }
            }

        }

        /// <summary>
        /// Call to Focus Handlers
        /// </summary>
        /// <param name="control"></param>
        internal void SetFocusedControl(XUIPlaceableControl control)
        {
            // Unfocus is skipped when the same control is set again. The GotFocus audio event
            // fires on every call, including ClearFocus passing null.
            if (this.focusedControl != null && this.focusedControl != control)
                this.focusedControl.Unfocus();

            this.focusedControl = control;

            this.raiseAudioEvent((int)AudioEvents.PlaceableControlGotFocus, control);

        }


        /// <summary>
        /// Next prefers the Right reference and falls back to Down, then calls Focus(false). When
        /// the name is unknown, or names a control that is not placeable, the as-cast gives null
        /// and a warning is written; an unknown name also triggers GetControlByName's own warning,
        /// so two lines appear.
        /// </summary>
        internal void FocusNavigateNext(XUIPlaceableControl sourceControl)
        {
            XUIPlaceableControl nextControl = null;
            
            if (sourceControl.FocusReferences.Right != null
                && sourceControl.FocusReferences.Right != "")
            {
                nextControl = this.GetControlByName(sourceControl.FocusReferences.Right) as XUIPlaceableControl;
            }
            else if (sourceControl.FocusReferences.Down != null
                && sourceControl.FocusReferences.Down != "")
            { 
                nextControl = this.GetControlByName(sourceControl.FocusReferences.Down) as XUIPlaceableControl;
            }

            if (nextControl != null)
            {
                nextControl.Focus(false);
                raiseAudioEvent((int)AudioEvents.PlaceableControlNavigateNext, nextControl);
            }
            else
                Engine.Instance.DebugConsole.Warn(
                    this.UIName
                    + ": Cannot focus to Next control. Maybe it's not defined?");
        }

        /// <summary>
        /// Mirrors FocusNavigateNext with Left first and Up as the fallback, and calls Focus(true).
        /// </summary>
        internal void FocusNavigatePrev(XUIPlaceableControl sourceControl)
        {
            XUIPlaceableControl prevControl = null;
            
            if (sourceControl.FocusReferences.Left != null
                && sourceControl.FocusReferences.Left != "")
            {
                prevControl = this.GetControlByName(sourceControl.FocusReferences.Left) as XUIPlaceableControl;
            }
            else if (sourceControl.FocusReferences.Up != null
                && sourceControl.FocusReferences.Up != "")
            { 
                prevControl = this.GetControlByName(sourceControl.FocusReferences.Up) as XUIPlaceableControl;
            }
            

            if (prevControl != null)
            {
                prevControl.Focus(true);
                this.raiseAudioEvent((int)AudioEvents.PlaceableControlNavigatePrevious, prevControl);
                
            }
            else
                Engine.Instance.DebugConsole.Warn(
                    this.UIName
                    + ": Cannot focus to Prev control. Maybe it's not defined?");
        }

        /// <summary>
        /// Uses only the Up reference with no fallback, calling Focus(true) as FocusNavigatePrev
        /// does.
        /// </summary>
        internal void FocusNavigateUp(XUIPlaceableControl sourceControl)
        {
            XUIPlaceableControl upControl = null;

            {
                if (sourceControl.FocusReferences.Up != null
                    && sourceControl.FocusReferences.Up != "")
                {
                    upControl = this.GetControlByName(sourceControl.FocusReferences.Up) as XUIPlaceableControl;                    
                }
            }

            if (upControl != null)
            {
                upControl.Focus(true);
                raiseAudioEvent((int)AudioEvents.PlaceableControlNavigateUp, upControl);
            }
            else
                Engine.Instance.DebugConsole.Warn(
                    this.UIName
                    + ": Cannot focus to Up control. Maybe it's not defined?");
        }

        /// <summary>
        /// Uses only the Down reference with no fallback, calling Focus(false) as FocusNavigateNext
        /// does.
        /// </summary>
        internal void FocusNavigateDown(XUIPlaceableControl sourceControl)
        {
            XUIPlaceableControl downControl = null;

            {
                if (sourceControl.FocusReferences.Down != null
                    && sourceControl.FocusReferences.Down != "")
                {
                    downControl = this.GetControlByName(sourceControl.FocusReferences.Down) as XUIPlaceableControl;                    
                }
            }
            if (downControl != null)
            {
                downControl.Focus(false);
                raiseAudioEvent((int)AudioEvents.PlaceableControlNavigateDown, downControl);
            }
            else
                Engine.Instance.DebugConsole.Warn(
                    this.UIName
                    + ": Cannot focus to Down control. Maybe it's not defined?");
        }

        /// <summary>
        /// Unfocuses the current control and leaves nothing focused, so navigation input does
        /// nothing until a control is focused again.
        /// </summary>
        public void ClearFocus()
        {
            this.SetFocusedControl(null);
        }

        /// <summary>
        /// Read from the "Input" element. Because this is a struct field rather than a property,
        /// assignments such as this.InputConfig.Enabled change the scene's own copy.
        /// </summary>
        [XmlElement("Input")]
        public HandleInputConfig InputConfig;

        /// <summary>
        /// None turns gamepad input off; Master uses the default player; Any uses up to four logged
        /// players; One to Four use a single player index.
        /// </summary>
        public enum PlayerInputFilter
            : int
        {
           None,
           Master,
           Any,
           One,
           Two,
           Three,
           Four
        }

        /// <summary>
        /// Enabled gates both keyboard and gamepad input in processInput; Keyboard and Player then
        /// choose which sources are read.
        /// </summary>
        public struct HandleInputConfig
        {
            [XmlAttribute("enabled")]
            public bool Enabled;

            [XmlAttribute("keyboard")]
            public bool Keyboard;

            [XmlAttribute("player")]
            public PlayerInputFilter Player;
        }

        /// <summary>
        /// One polled gamepad slot; inactive slots are skipped.
        /// </summary>
        public struct PlayerGamePad
        {
            public bool Active;
            public PlayerIndex GamePadIndex;
            public Player.PlayerManager.Player Player;
        }

        /// <summary>
        /// Always holds four slots, indexed as in initializeKeypadInput.
        /// </summary>
        private PlayerGamePad[] gamePadList;

        /// <summary>
        /// Passed to OnAudioEvent as int. The values run from 0 for PlaceableControlGotFocus to 5
        /// for ActivableControlActivated, so AUDIO_EVENT_MAX is 6, the number of events before it.
        /// </summary>
        public enum AudioEvents
            : int
        {
            /// <summary>
            /// On: PlaceableControl
            /// </summary>
            PlaceableControlGotFocus,
            PlaceableControlNavigateNext,
            PlaceableControlNavigatePrevious ,
            PlaceableControlNavigateUp,
            PlaceableControlNavigateDown,

            /// <summary>
            /// Activerable
            /// </summary>
            ActivableControlActivated,

            AUDIO_EVENT_MAX
        }

        #region Notifications

        /// <summary>
        /// A notification event
        /// </summary>
        public event ControlNotification SceneNotification;
        /// <summary>
        /// Raises SceneNotification only when a handler is attached, because invoking a null event
        /// throws NullReferenceException.
        /// </summary>
        protected void Notify(string message)
        {
            if (SceneNotification != null)
            {
                SceneNotification(message);
            }
        }

        #endregion

        #region Exceptions

        /// <summary>
        /// Thrown from addToControlDictionary with Error severity; the message holds the control's
        /// UIName and the scene's UIName.
        /// </summary>
        public class DuplicatedUIName
            : UIBaseException
        {
            public DuplicatedUIName(XUIScene scene, XUIControl control)
                : base(
                    Debug.Exceptions.ExceptionSeverity.Error
                    , string.Format("Duplicated UIName '{0}' found on UIScene '{1}'", control.UIName, scene.UIName)
                    , null)
            { }
        }
        #endregion

        /// <summary>
        /// Destroys the UIScene
        /// </summary>
        public override void OnBeforeDestroy()
        {
            // The timeline is destroyed first, then every indexed control, nested ones included
            // since the dictionary holds the whole tree; clearing the index afterwards makes later
            // lookups return null.
            base.OnBeforeDestroy();
            this.Timeline.Destroy();
                        
            foreach (XUIControl control in controlDictionary.Values)
            {
                control.Destroy();
            }
            controlDictionary.Clear();
        }

        #region Rendering

        /// <summary>
        /// Forwards to OnPreRender.
        /// </summary>
        internal void PreRender()
        {
            this.OnPreRender();
        }

        #endregion

        #region Audio Event Helpers

        /// <summary>
        /// The single hook for focus, navigation and activation events; the default OnAudioEvent
        /// does nothing, so sounds play only if a subclass overrides it.
        /// </summary>
        protected void raiseAudioEvent(int audioEventId, XUIControl instigatorControl)
        {
            this.OnAudioEvent(audioEventId, instigatorControl);
        }

        protected virtual void OnAudioEvent(int audioEventId, XUIControl instigatorControl)
        {
        }

        #endregion
    }
}
