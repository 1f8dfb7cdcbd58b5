/*
 * Shows a caption, a value picked from a string list, and arrow images on both sides of the value,
 * and lets the focused control step through the list with the keyboard arrows, the left analog
 * stick or the D-pad of the default player. OnInitialize attaches the eight components, then
 * precalcRects splits the render rectangle into caption, value and arrow areas and
 * passPositionToSprites refreshes the value text and pushes those areas to the components; the
 * same pair runs again before each render. Focus drives changeState, which picks the visible arrow
 * images and the text color. Setting Value clamps the index, refreshes the display and raises
 * ValueChanged.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Logic.UI.Components;
using Tomahawk.Runtime.Resources;
using Tomahawk.Serialization.SerialBoost;
using System.Xml.Serialization;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Localization;
using Tomahawk.Runtime.Player;

namespace Tomahawk.Runtime.Logic.UI
{
    public class XUIValueList : XUIPlaceableControl
    {
        #region Serializable fields
        [XmlElement("Text")]
        public TextComponent TextComponent;

        [XmlElement("ValueText")]
        public TextComponent ValueTextComponent;

        [XmlElement("ImgLeftUnselected")]
        public ImageComponent ImgLeftUnselected;

        [XmlElement("ImgLeftSelected")]
        public ImageComponent ImgLeftSelected;

        [XmlElement("ImgLeftPressed")]
        public ImageComponent ImgLeftPressed;

        [XmlElement("ImgRightUnselected")]
        public ImageComponent ImgRightUnselected;

        [XmlElement("ImgRightSelected")]
        public ImageComponent ImgRightSelected;

        [XmlElement("ImgRightPressed")]
        public ImageComponent ImgRightPressed;

        /// <summary>
        /// Entries shown by the control; an entry starting with "##" is a localization key looked
        /// up in setValueText, any other entry is shown as is.
        /// </summary>
        [XmlElement("Values")]
        public SerializableList<string> Values;

        /// <summary>
        /// Width and height of each arrow image; twice the width is taken out of the value area by
        /// precalcRects.
        /// </summary>
        [XmlElement("ButtonSize")]
        public PositioningInfo ButtonSize = new PositioningInfo();

        /// <summary>
        /// Vertical offset added to the Y of both text rectangles only, so the arrow images keep
        /// the unshifted Y.
        /// </summary>
        [XmlElement("TextVAlign")]
        public int TextVAling = 10;

        /// <summary>
        /// Fraction of the render width given to the caption, e.g. 0.5 of 400 pixels leaves the
        /// caption 200.
        /// </summary>
        [XmlElement("CaptionWidthFactor")]
        public float CaptionWidthFactor = 0.5f;

        #endregion

        #region Events
        /// <summary>
        /// Raised by the Value setter with the old and new index as floats.
        /// </summary>
        public event ValueDelegate ValueChanged;

        #endregion

        #region Local icon states, not serializable
        /// <summary>
        /// Unselected and Selected follow focus; the two pressed states show the matching pressed
        /// arrow on top of the selected arrows.
        /// </summary>
        protected enum ControlStates
        {
            Unselected,
            Selected,
            LeftPressed,
            RightPressed
        }
        #endregion

        
        #region Local fields

        /// <summary>
        /// State of the currently selected control
        /// </summary>
        protected ControlStates currentState = ControlStates.Unselected;

        Rectangle textRect;
        Rectangle valueTextRect;

        Rectangle leftIndicatorRect;
        Rectangle righIndicatorRect;
        
        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of the clas
        /// </summary>
        public XUIValueList()
            : base()
        {
            TextComponent = new TextComponent();
            Values = new SerializableList<string>();

            ImgLeftUnselected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgLeftSelected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgLeftPressed.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgRightUnselected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgRightSelected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgRightPressed.ResourcePool = ResourceManager.ResourcePool.GameState;
        }
        #endregion
        #region OnInitialize

        protected override void OnInitialize()
        {
            base.OnInitialize();

            CanNavigateHorizontally = false;
            CanActivate = false;

            // Removed again in OnBeforeDestroy so the manager keeps no handler for a destroyed
            // control.
            Engine.Instance.LocalizationManager.LanguageChanged += LocalizationManager_LanguageChanged;

            //Initialize all sprites
            TextComponent.Initialize(ParentUIScene.CanvasLayer);
            ValueTextComponent.Initialize(ParentUIScene.CanvasLayer);
            ImgLeftPressed.Initialize(ParentUIScene.CanvasLayer);
            ImgLeftSelected.Initialize(ParentUIScene.CanvasLayer);
            ImgLeftUnselected.Initialize(ParentUIScene.CanvasLayer);
            ImgRightPressed.Initialize(ParentUIScene.CanvasLayer);
            ImgRightSelected.Initialize(ParentUIScene.CanvasLayer);
            ImgRightUnselected.Initialize(ParentUIScene.CanvasLayer);

            //Default state
            changeState(ControlStates.Unselected);

            // Rectangles must be computed before passPositionToSprites, which only copies them
            // into the components.
            precalcRects();
            //Pass the proper position to the sprites
            passPositionToSprites();

            UpdateRequired = true;
        }

        /// <summary>
        /// This function will be called before beginplay. Used for localization purposes
        /// </summary>
        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            // Both text components are sized to the whole control before SetUpText; their
            // on-screen areas come later from precalcRects.
            TextComponent.TextSize = new Vector2(Position.Width, Position.Height);
            TextComponent.SetUpText();


            ValueTextComponent.TextSize = new Vector2(Position.Width, Position.Height);
            ValueTextComponent.SetUpText();
        }

        /// <summary>
        /// Re-resolves the shown value so a "##" key is looked up again in the new language.
        /// </summary>
        void LocalizationManager_LanguageChanged(LocalizationManager.Language newLanguage)
        {
            //Refresh text if language was changed
            setValueText();
        }
        #endregion

        #region Input processing

        void setValueText()
        {
            //Should we localize?
            string endText;
            // Reads Values at currentValue, so the list must hold an entry at that index whenever
            // this runs.
            if (Values[currentValue].StartsWith("##"))
                Engine.Instance.LocalizationManager.GetLocalizedString(Values[currentValue], out endText);
            else
                endText = Values[currentValue];

            ValueTextComponent.SetText(endText);
        }
        #endregion

        #region Change state function
        /// <summary>
        /// Changes the internal state of the control, showing/hiding sprites as needed
        /// </summary>
        /// <param name="newState">state</param>
        protected void changeState(ControlStates newState)
        {
            // Stored first because setSpriteVisibility and setTextColor both read currentState
            // rather than taking it as an argument.
            currentState = newState;
            setSpriteVisibility();
            setTextColor();
        }

        /// <summary>
        /// Each case sets all six arrow images, so no image keeps a stale visibility from the
        /// previous state.
        /// </summary>
        void setSpriteVisibility()
        {
            switch (currentState)
            {
                case ControlStates.Selected:
                    {
                        ImgRightUnselected.SetVisibility(false);
                        ImgLeftUnselected.SetVisibility(false);

                        ImgLeftPressed.SetVisibility(false);
                        ImgRightPressed.SetVisibility(false);

                        ImgRightSelected.SetVisibility(true);
                        ImgLeftSelected.SetVisibility(true);

                        break;
                    }
                case ControlStates.Unselected:
                    {
                        ImgLeftPressed.SetVisibility(false);
                        ImgRightPressed.SetVisibility(false);

                        ImgRightSelected.SetVisibility(false);
                        ImgLeftSelected.SetVisibility(false);

                        ImgRightUnselected.SetVisibility(true);
                        ImgLeftUnselected.SetVisibility(true);

                        break;
                    }
                // The left pressed image is shown along with both selected images; all share the
                // left or right rectangle, so the pressed one overlays the selected one.
                case ControlStates.LeftPressed:
                    {
                        ImgRightUnselected.SetVisibility(false);
                        ImgLeftUnselected.SetVisibility(false);

                        ImgLeftPressed.SetVisibility(true);
                        ImgRightPressed.SetVisibility(false);

                        ImgRightSelected.SetVisibility(true);
                        ImgLeftSelected.SetVisibility(true);

                        break;
                    }
                case ControlStates.RightPressed:
                    {
                        ImgRightUnselected.SetVisibility(false);
                        ImgLeftUnselected.SetVisibility(false);
                        ImgLeftPressed.SetVisibility(false);

                        ImgRightPressed.SetVisibility(true);

                        ImgRightSelected.SetVisibility(true);
                        ImgLeftSelected.SetVisibility(true);

                        break;
                    }
            }
        }

        void setTextColor()
        {
            switch (currentState)
            {
                // Only the unselected state uses the default style color; every other state uses
                // the selected color.
                case ControlStates.Unselected:
                    {
                        TextComponent.SetFontColor(ref TextComponent.TextStyle.DefaultColor);
                        ValueTextComponent.SetFontColor(ref ValueTextComponent.TextStyle.DefaultColor);
                        break;
                    }
                case ControlStates.Selected:
                case ControlStates.LeftPressed:
                case ControlStates.RightPressed:
                    {
                        TextComponent.SetFontColor(ref TextComponent.TextStyle.SelectedColor);
                        ValueTextComponent.SetFontColor(ref ValueTextComponent.TextStyle.SelectedColor);
                        break;
                    }
            }
        }
        #endregion


        protected override void OnChangeVisibility(bool newValue)
        {
            base.OnChangeVisibility(newValue);

            // Hiding turns off all eight components regardless of state.
            if (!newValue)
            {
                TextComponent.SetVisibility(false);
                ValueTextComponent.SetVisibility(false);

                ImgLeftPressed.SetVisibility(false);
                ImgLeftSelected.SetVisibility(false);
                ImgLeftUnselected.SetVisibility(false);

                ImgRightPressed.SetVisibility(false);
                ImgRightSelected.SetVisibility(false);
                ImgRightUnselected.SetVisibility(false);
            }
            else
            {
                // Showing does not simply enable every image: setSpriteVisibility restores only
                // the images the current state allows, and the text color is reapplied for the
                // same state.
                setSpriteVisibility();
                TextComponent.SetVisibility(true);
                ValueTextComponent.SetVisibility(true);
                setTextColor();
            }
        }

        protected override void OnAlphaChange(byte newAlpha)
        {
            base.OnAlphaChange(newAlpha);

            // Alpha goes to all eight components so hidden arrow images match once they become
            // visible.
            TextComponent.Alpha = newAlpha;
            ValueTextComponent.Alpha = newAlpha;
            ImgLeftPressed.Alpha = newAlpha;
            ImgLeftSelected.Alpha = newAlpha;
            ImgLeftUnselected.Alpha = newAlpha;
            ImgRightPressed.Alpha = newAlpha;
            ImgRightSelected.Alpha = newAlpha;
            ImgRightUnselected.Alpha = newAlpha;
        }
        protected override void OnFocus()
        {
            base.OnFocus();
            changeState(ControlStates.Selected);
        }

        protected override void OnUnfocus()
        {
            base.OnUnfocus();
            changeState(ControlStates.Unselected);
        }

        protected override bool checkResourcesReady()
        {
            // The control counts as ready only when the base and all eight components report
            // ready; && stops at the first that is not.
            return base.checkResourcesReady() && TextComponent.IsReady() && ValueTextComponent.IsReady() && ImgLeftPressed.IsReady()
                && ImgLeftSelected.IsReady() && ImgLeftUnselected.IsReady() && ImgRightPressed.IsReady() && ImgRightSelected.IsReady() &&
                ImgRightUnselected.IsReady();
        }

        protected override void OnPrepareSpritesForRendering()
        {
            base.OnPrepareSpritesForRendering();
            // Rectangles are rebuilt from the current renderRect before every render, so position
            // changes are picked up here rather than in OnPositionChange.
            precalcRects();
            passPositionToSprites();

        }

        protected override void OnPositionChange()
        {
            base.OnPositionChange();
        }

        /// <summary>
        /// Recalculates the position and dimensions of text and images
        /// </summary>
        void precalcRects()
        {
            // Worked example with renderRect X 100, Width 400, CaptionWidthFactor 0.5 and
            // ButtonSize.Width 20: caption X 100 width 200.
            textRect = renderRect;
            textRect.Width = (int)(renderRect.Width * CaptionWidthFactor);

            valueTextRect = renderRect;
            // Value area width 400 - 200 - 40 = 160, starting at 100 + 200 + 20 = 320, leaving one
            // arrow width on each side.
            valueTextRect.Width = renderRect.Width - textRect.Width - (int)(ButtonSize.Width * 2);
            valueTextRect.X = textRect.X + textRect.Width + (int)(ButtonSize.Width);

            leftIndicatorRect.Width = (int)ButtonSize.Width;
            leftIndicatorRect.Height = (int)ButtonSize.Height;
            // Left arrow sits just before the value area: 320 - 20 = 300.
            leftIndicatorRect.X = valueTextRect.X - (int)ButtonSize.Width;
            leftIndicatorRect.Y = valueTextRect.Y;

            righIndicatorRect.Width = (int)ButtonSize.Width;
            righIndicatorRect.Height = (int)ButtonSize.Height;
            // Right arrow starts right after the value area: 320 + 160 = 480.
            righIndicatorRect.X = valueTextRect.X + valueTextRect.Width;
            righIndicatorRect.Y = valueTextRect.Y;

            // Applied after the arrow rectangles copied the Y, so only the text is shifted down.
            textRect.Y += TextVAling;
            valueTextRect.Y += TextVAling;

            // Moves the value text X to the middle of the value area, 320 + 80 = 400 in the
            // example; the width stays 160.
            valueTextRect.X += valueTextRect.Width / 2;

        }
        /// <summary>
        /// Transfers the current control position to each of its sprites
        /// </summary>
        void passPositionToSprites()
        {
            // The value string is refreshed here, so every position update (initialization, each
            // render, each Value change) also re-resolves the current entry.
            setValueText();
            TextComponent.SetPosition(ref textRect);
            ValueTextComponent.SetPosition(ref valueTextRect);

            ImgLeftPressed.SetPosition(ref leftIndicatorRect);
            ImgLeftSelected.SetPosition(ref leftIndicatorRect);
            ImgLeftUnselected.SetPosition(ref leftIndicatorRect);

            ImgRightPressed.SetPosition(ref righIndicatorRect);
            ImgRightSelected.SetPosition(ref righIndicatorRect);
            ImgRightUnselected.SetPosition(ref righIndicatorRect);

            // Arrow images get a depth 0.2 below the control's depth; the text components are
            // given no depth here.
            ImgLeftPressed.SetDepth(Position.Depth - 0.2f);
            ImgLeftSelected.SetDepth(Position.Depth - 0.2f);
            ImgLeftUnselected.SetDepth(Position.Depth - 0.2f);

            ImgRightPressed.SetDepth(Position.Depth - 0.2f);
            ImgRightSelected.SetDepth(Position.Depth - 0.2f);
            ImgRightUnselected.SetDepth(Position.Depth - 0.2f);
        }

        /// <summary>
        /// Index into Values of the entry currently shown.
        /// </summary>
        private int currentValue;
        public int Value
        {
            get
            {
                return currentValue;
            }
            set
            {
                // Kept as a float because ValueDelegate takes float values.
                float oldValue = currentValue;

                // Clamps to the list range, e.g. with 3 entries a value of 5 becomes 2 and -1
                // becomes 0.
                if (value >= Values.Count)
                    currentValue = Values.Count - 1;
                else if (value < 0)
                    currentValue = 0;
                else
                    currentValue = value;

                // ValueChanged is raised on every set, even when clamping leaves the index
                // unchanged, such as pressing left at index 0.
                passPositionToSprites();

                if (ValueChanged != null)
                    ValueChanged(this, oldValue, currentValue);
            }
        }
        #region OnUpdate

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            

            processInput();

        }

        void processInput()
        {
            // Input is read only while the parent scene is active and this control has focus.
            if (!ParentUIScene.Active)
                return;

            if (!Focused)
                return;

            // Gamepad input comes only from the default player's pad index; the keyboard is tested
            // without a player.
            PlayerManager.Player player = Engine.Instance.PlayerManager.DefaultPlayer;
            InputManager inputManager = Engine.Instance.InputManager;

            // Each test that fires moves the value by one through the clamping setter, so several
            // sources pressed in the same update add up.
            if (inputManager.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Left))
                Value--;

            if (inputManager.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Right))
                Value++;


            if (inputManager.TestAnalogStickDigitalDirection(player.GamepadIndex, InputManager.AnalogSticks.Left, InputManager.AnalogStickDigitalDirections.Left))
                Value--;

            if (inputManager.TestAnalogStickDigitalDirection(player.GamepadIndex, InputManager.AnalogSticks.Left, InputManager.AnalogStickDigitalDirections.Right))
                Value++;


            if (inputManager.TestDPadButtonPressed(player.GamepadIndex, InputManager.THDPadKeys.Left))
                Value--;

            if (inputManager.TestDPadButtonPressed(player.GamepadIndex, InputManager.THDPadKeys.Right))
                Value++;
        }
        #endregion

        public override void OnBeforeDestroy()
        {
            // Unsubscribed first so no language change reaches the control while its components
            // are being destroyed.
            Engine.Instance.LocalizationManager.LanguageChanged -= LocalizationManager_LanguageChanged;

            TextComponent.Destroy();
            ValueTextComponent.Destroy();
            ImgLeftUnselected.Destroy();
            ImgLeftSelected.Destroy();
            ImgLeftPressed.Destroy();
            ImgRightUnselected.Destroy();
            ImgRightSelected.Destroy();
            ImgRightPressed.Destroy();

            // The base cleanup runs last, after all eight components have been destroyed.
            base.OnBeforeDestroy();
        }
    }
}
