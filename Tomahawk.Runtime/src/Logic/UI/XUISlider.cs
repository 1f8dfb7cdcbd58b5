/*
 * Implements a horizontal value slider: a text label on the left half of the control and, on the
 * right half, a bar with left and right arrow images and a cursor placed by the current value.
 * precalcRects derives layout rectangles from the render rectangle. passPositionToSprites then
 * turns the value into a cursor position and pushes all rectangles and depths to the image
 * components. While the slider is focused and its scene active, OnUpdate polls keyboard, left
 * stick and D-pad left/right and steps Value, which clamps, moves the cursor and raises
 * ValueChanged. Focus switches between the unselected and selected image sets, and visibility,
 * alpha, readiness and destruction are forwarded to each component.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Logic.UI.Components;
using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Input;
using Microsoft.Xna.Framework.Input;
using Tomahawk.Runtime.Player;

namespace Tomahawk.Runtime.Logic.UI
{
    public class XUISlider : XUIPlaceableControl
    {
        #region components & properties

        /// <summary>
        /// Raised with the slider, the previous value and the clamped new value on every Value
        /// assignment, including ones that leave the value unchanged.
        /// </summary>
        public event ValueDelegate ValueChanged;
        
        [XmlElement("Text")]
        public TextComponent TextComponent;
        
        [XmlElement("ImgLine")]
        public ImageComponent ImgLine;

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

        [XmlElement("ImgCursorUnselected")]
        public ImageComponent ImgCursorUnselected;

        [XmlElement("ImgCursorSelected")]
        public ImageComponent ImgCursorSelected;

        /// <summary>
        /// Upper bound used to clamp Value and to map it onto the bar width.
        /// </summary>
        [XmlElement("MaxValue")]
        public float MaxValue;

        /// <summary>
        /// Lower bound; Value is clamped to it, and it maps to the bar's left end.
        /// </summary>
        [XmlElement("MinValue")]
        public float MinValue;

        /// <summary>
        /// Step added or subtracted by each detected left or right input.
        /// </summary>
        [XmlElement("ValueIncrement")]
        public float ValueIncrement;

        /// <summary>
        /// Size of the arrow and cursor images. Its Width also sets the gap between the text half
        /// and the bar, with one button width on each side.
        /// </summary>
        [XmlElement("ButtonSize")]
        public PositioningInfo ButtonSize = new PositioningInfo();

        /// <summary>
        /// Height of the bar image, which is centred vertically within the control.
        /// </summary>
        [XmlElement("BarHeight")]
        public int BarHeight = 0;

        /// <summary>
        /// Downward pixel offset applied to the text rectangle.
        /// </summary>
        [XmlElement("TextVAlign")]
        public int TextVAling = 10;

        /// <summary>
        /// The two pressed states show the selected image set plus the pressed arrow on that side.
        /// </summary>
        protected enum ControlStates { Unselected, Selected, LeftPressed, RightPressed };

        protected ControlStates currentState = ControlStates.Unselected;

        /// <summary>
        /// Layout rectangles filled by precalcRects; cursorRect.X is filled later from the value in
        /// passPositionToSprites.
        /// </summary>
        private Rectangle textRect, bgRect , leftIndicatorRect, righIndicatorRect, cursorRect;
        #endregion
        #region init & changes
        public XUISlider()
        {
            TextComponent = new TextComponent();

            ImgLine.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgLeftUnselected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgLeftSelected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgLeftPressed.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgRightUnselected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgRightSelected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgRightPressed.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgCursorUnselected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImgCursorSelected.ResourcePool = ResourceManager.ResourcePool.GameState;
        }

        /// <summary>
        /// Horizontal navigation and activation are turned off here, and processInput reads left
        /// and right input itself. Layout runs after the components are initialized and the first
        /// state is applied.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            CanNavigateHorizontally = false;
            CanActivate = false;

            //initialize
            TextComponent.Initialize(ParentUIScene.CanvasLayer);
            ImgCursorSelected.Initialize(ParentUIScene.CanvasLayer);
            ImgCursorUnselected.Initialize(ParentUIScene.CanvasLayer);
            ImgLeftPressed.Initialize(ParentUIScene.CanvasLayer);
            ImgLeftSelected.Initialize(ParentUIScene.CanvasLayer);
            ImgLeftUnselected.Initialize(ParentUIScene.CanvasLayer);
            ImgLine.Initialize(ParentUIScene.CanvasLayer);
            ImgRightPressed.Initialize(ParentUIScene.CanvasLayer);
            ImgRightSelected.Initialize(ParentUIScene.CanvasLayer);
            ImgRightUnselected.Initialize(ParentUIScene.CanvasLayer);

            changeState(ControlStates.Unselected);
            //position
            precalcRects();
            passPositionToSprites();
            
            // Raised here so the control is flagged for updates; input is polled from OnUpdate.
            UpdateRequired = true;
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();
            // The text is sized to the full control position, even though it is drawn in textRect
            // on the left half.
            TextComponent.TextSize = new Vector2(Position.Width, Position.Height);
            TextComponent.SetUpText();
        }

        /// <summary>
        /// Unlike the button, the slider has no timers or colour pulse; a state change only swaps
        /// images and the text colour.
        /// </summary>
        protected void changeState(ControlStates newState)
        {
            currentState = newState;
            setSpriteVisibility();
            setTextColor();
        }

        /// <summary>
        /// The bar image is shown in every state. Each case shows one set of arrows and cursor and
        /// hides the rest.
        /// </summary>
        private void setSpriteVisibility()
        {
            ImgLine.SetVisibility(true);
            switch (currentState)
            {
                case ControlStates.Selected:
                    ImgRightUnselected.SetVisibility(false);
                    ImgLeftUnselected.SetVisibility(false);
                    ImgCursorUnselected.SetVisibility(false);
                    ImgLeftPressed.SetVisibility(false);
                    ImgRightPressed.SetVisibility(false);
                    ImgRightSelected.SetVisibility(true);
                    ImgLeftSelected.SetVisibility(true);
                    ImgCursorSelected.SetVisibility(true);
                    break;
                case ControlStates.Unselected:
                    ImgLeftPressed.SetVisibility(false);
                    ImgRightPressed.SetVisibility(false);
                    ImgRightSelected.SetVisibility(false);
                    ImgLeftSelected.SetVisibility(false);
                    ImgCursorSelected.SetVisibility(false);
                    ImgRightUnselected.SetVisibility(true);
                    ImgLeftUnselected.SetVisibility(true);
                    ImgCursorUnselected.SetVisibility(true);
                    break;
                case ControlStates.LeftPressed:
                    ImgRightUnselected.SetVisibility(false);
                    ImgLeftUnselected.SetVisibility(false);
                    ImgCursorUnselected.SetVisibility(false);
                    ImgLeftPressed.SetVisibility(true);
                    ImgRightPressed.SetVisibility(false);
                    ImgRightSelected.SetVisibility(true);
                    ImgLeftSelected.SetVisibility(true);
                    ImgCursorSelected.SetVisibility(true);
                    break;
                case ControlStates.RightPressed:
                    ImgRightUnselected.SetVisibility(false);
                    ImgLeftUnselected.SetVisibility(false);
                    ImgCursorUnselected.SetVisibility(false);
                    ImgLeftPressed.SetVisibility(false);
                    ImgRightPressed.SetVisibility(true);
                    ImgRightSelected.SetVisibility(true);
                    ImgLeftSelected.SetVisibility(true);
                    ImgCursorSelected.SetVisibility(true);
                    break;
            }
        }

        /// <summary>
        /// Every state except Unselected uses the selected text colour.
        /// </summary>
        private void setTextColor()
        {
            switch (currentState)
            {
                case ControlStates.Unselected:
                    TextComponent.SetFontColor(ref TextComponent.TextStyle.DefaultColor);
                    break;
                case ControlStates.Selected:
                case ControlStates.LeftPressed:
                case ControlStates.RightPressed:
                    TextComponent.SetFontColor(ref TextComponent.TextStyle.SelectedColor);
                    break;
            }
        }

        /// <summary>
        /// Hiding turns off all ten components. Showing re-applies the current state, so only that
        /// state's images return.
        /// </summary>
        protected override void OnChangeVisibility(bool newValue)
        {
            base.OnChangeVisibility(newValue);
            if (!newValue)
            {
                TextComponent.SetVisibility(false);
                ImgCursorSelected.SetVisibility(false);
                ImgCursorUnselected.SetVisibility(false);
                ImgLeftPressed.SetVisibility(false);
                ImgLeftSelected.SetVisibility(false);
                ImgLeftUnselected.SetVisibility(false);
                ImgLine.SetVisibility(false);
                ImgRightPressed.SetVisibility(false);
                ImgRightSelected.SetVisibility(false);
                ImgRightUnselected.SetVisibility(false);
            }
            else
            {
                setSpriteVisibility();
                TextComponent.SetVisibility(true);
                setTextColor();
            }       
        }

        /// <summary>
        /// The new alpha is copied to the text and to all nine images.
        /// </summary>
        protected override void OnAlphaChange(byte newAlpha)
        {
             base.OnAlphaChange(newAlpha);
             TextComponent.Alpha = newAlpha;
             ImgCursorSelected.Alpha = newAlpha;
             ImgCursorUnselected.Alpha = newAlpha;
             ImgLeftPressed.Alpha = newAlpha;
             ImgLeftSelected.Alpha = newAlpha;
             ImgLeftUnselected.Alpha = newAlpha;
             ImgLine.Alpha = newAlpha;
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

        /// <summary>
        /// The slider is ready only when the base, the text and all nine images report ready.
        /// </summary>
        protected override bool checkResourcesReady()
        {
            return base.checkResourcesReady() &&
            TextComponent.IsReady() &&
            ImgCursorSelected.IsReady() &&
             ImgCursorUnselected.IsReady() &&
             ImgLeftPressed.IsReady() &&
             ImgLeftSelected.IsReady() &&
             ImgLeftUnselected.IsReady() &&
             ImgLine.IsReady() &&
             ImgRightPressed.IsReady() &&
             ImgRightSelected.IsReady() &&
             ImgRightUnselected.IsReady();
        }

        #endregion

        #region positioning

        protected override void OnPrepareSpritesForRendering()
        {
            base.OnPrepareSpritesForRendering();
            // Rectangles are rebuilt before positions are pushed, because the cursor position
            // reads bgRect.
            precalcRects();
            passPositionToSprites();
        }

        protected override void OnPositionChange()
        {
            base.OnPositionChange();
        }
        
        /// <summary>
        /// Example: render rect X 100, width 600, height 40, ButtonSize.Width 20, BarHeight 10. The
        /// text gets X 100 and width 300, and the bar gets X 420 and width 260. The left arrow sits
        /// at X 400 and the right arrow at X 680, ending at 700 like the control.
        /// </summary>
        private void precalcRects()
        {
            textRect = renderRect;
            textRect.Width = renderRect.Width / 2;

            bgRect = renderRect;
            bgRect.Width = renderRect.Width / 2 - (int)(ButtonSize.Width * 2);
            bgRect.X = renderRect.X + renderRect.Width / 2 + (int)ButtonSize.Width;
            bgRect.Height = BarHeight;

            leftIndicatorRect.Width = (int)ButtonSize.Width;
            leftIndicatorRect.Height = (int)ButtonSize.Height;
            // The arrows copy bgRect.Y while it still equals renderRect.Y, so they align with the
            // control's top edge.
            leftIndicatorRect.X = bgRect.X - (int)ButtonSize.Width;
            leftIndicatorRect.Y = bgRect.Y;

            righIndicatorRect.Width = (int)ButtonSize.Width;
            righIndicatorRect.Height = (int)ButtonSize.Height;
            righIndicatorRect.X = bgRect.X + bgRect.Width;
            righIndicatorRect.Y = bgRect.Y;

            cursorRect.Width = (int)ButtonSize.Width;
            cursorRect.Height = (int)ButtonSize.Height;
            cursorRect.Y = renderRect.Y;

            // Centring happens after the arrows and cursor took their Y, so only the bar moves
            // down, by (40 - 10) / 2 = 15 in the example.
            bgRect.Y += (renderRect.Height - BarHeight) / 2;

            textRect.Y += TextVAling;
        }

        /// <summary>
        /// cursorLerpVal is the value's fraction of the range, and the cursor is centred on that
        /// point of the bar. Example: range 0..10, value 5, bar X 420, width 260, ButtonSize.Width
        /// 20 gives X = 420 - 10 + 130 = 540, so the cursor spans 540 to 560 around the bar's
        /// midpoint at 550.
        /// </summary>
        private void passPositionToSprites()
        {
            float cursorLerpVal = (currentValue - MinValue) / (MaxValue - MinValue);

            cursorRect.X = bgRect.X - (int)(ButtonSize.Width / 2) + (int)(bgRect.Width * cursorLerpVal);

            TextComponent.SetPosition(ref textRect);
            ImgCursorSelected.SetPosition(ref cursorRect);
            ImgCursorUnselected.SetPosition(ref cursorRect);
            ImgLeftPressed.SetPosition(ref leftIndicatorRect);
            ImgLeftSelected.SetPosition(ref leftIndicatorRect);
            ImgLeftUnselected.SetPosition(ref leftIndicatorRect);
            ImgRightPressed.SetPosition(ref righIndicatorRect);
            ImgRightSelected.SetPosition(ref righIndicatorRect);
            ImgRightUnselected.SetPosition(ref righIndicatorRect);
            ImgLine.SetPosition(ref bgRect);


            // Arrow and cursor images are set 0.2 below the control's depth and the bar 0.1 below,
            // so the two layers differ by 0.1. The text depth is not set here.
            ImgCursorSelected.SetDepth(Position.Depth - 0.2f);
            ImgCursorUnselected.SetDepth(Position.Depth - 0.2f);
            ImgLeftPressed.SetDepth(Position.Depth - 0.2f);
            ImgLeftSelected.SetDepth(Position.Depth - 0.2f);
            ImgLeftUnselected.SetDepth(Position.Depth - 0.2f);
            ImgLine.SetDepth(Position.Depth - 0.1f);
            ImgRightPressed.SetDepth(Position.Depth - 0.2f);
            ImgRightSelected.SetDepth(Position.Depth - 0.2f);
            ImgRightUnselected.SetDepth(Position.Depth - 0.2f);
        }

        #endregion
        #region value
        private float currentValue;
        /// <summary>
        /// Clamps the assigned value to [MinValue, MaxValue] before storing it, then moves the
        /// cursor and raises ValueChanged. Example: with MaxValue 10, assigning 12 stores 10.
        /// </summary>
        public float Value
        {
            get { return currentValue; }
            set
            {
                var oldVal = currentValue;
                if (value > MaxValue)
                {
                    currentValue = MaxValue;
                }
                else if (value < MinValue)
                {
                    currentValue = MinValue;
                }
                else
                {
                    currentValue = value;
                }
                
                passPositionToSprites();
                if (ValueChanged != null)
                {
                    ValueChanged(this, oldVal, currentValue);
                }
            }
        }
        #endregion
        #region logic

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            processInput();
        }

        /// <summary>
        /// Input is ignored unless the scene is active, this slider is focused and a default player
        /// exists. The six tests are independent, so several inputs in one frame each apply a step,
        /// and each step is clamped on its own. At MinValue 0 with step 1, a left and a right key
        /// in the same frame end at 1, not 0.
        /// </summary>
        private void processInput()
        {
            if (!ParentUIScene.Active || !Focused)
            {
                return;
            }
            PlayerManager.Player player = Engine.Instance.PlayerManager.DefaultPlayer;
            if (player == null)
            {
                return;
            }
            InputManager im = Engine.Instance.InputManager;

            if (im.TestKeyboardPressed(Keys.Left))
            {
                Value -= ValueIncrement;
            }
            if (im.TestKeyboardPressed(Keys.Right))
            {
                Value += ValueIncrement;
            }

            if (im.TestAnalogStickDigitalDirection(player.GamepadIndex, InputManager.AnalogSticks.Left, InputManager.AnalogStickDigitalDirections.Left))
            {
                Value -= ValueIncrement;
            }

            if (im.TestAnalogStickDigitalDirection(player.GamepadIndex, InputManager.AnalogSticks.Left, InputManager.AnalogStickDigitalDirections.Right))
            {
                Value += ValueIncrement;
            }

            if (im.TestDPadButtonPressed(player.GamepadIndex, InputManager.THDPadKeys.Left))
            {
                Value -= ValueIncrement;
            }
            if (im.TestDPadButtonPressed(player.GamepadIndex, InputManager.THDPadKeys.Right))
            {
                Value += ValueIncrement;
            }
        }

        #endregion

        #region existence

        /// <summary>
        /// The text and all nine images are destroyed along with the control.
        /// </summary>
        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            TextComponent.Destroy();
            ImgLine.Destroy();
            ImgLeftUnselected.Destroy();
            ImgLeftSelected.Destroy();
            ImgLeftPressed.Destroy();
            ImgRightUnselected.Destroy();
            ImgRightSelected.Destroy();
            ImgRightPressed.Destroy();
            ImgCursorUnselected.Destroy();
            ImgCursorSelected.Destroy();
        }


        #endregion
    }
}
