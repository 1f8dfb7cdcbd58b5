/*
 * Implements a three-state button (unselected, selected, pressed) whose images and text component
 * are shown, coloured and placed together. Focus changes and user activation drive changeState,
 * which swaps the visible image and the text colour. Activation also raises ButtonPressed and
 * holds the pressed look for 0.1 seconds, after which OnUpdate returns the button to a state that
 * depends on focus. While selected, OnUpdate can pulse the text colour back and forth between the
 * style's selected and alternate colours. Visibility, alpha, readiness and destruction are
 * forwarded to each component.
 */
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Logic.UI.Components;
using System.Xml.Serialization;
using Tomahawk.Serialization;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Resources;
using Tomahawk.Runtime.Player;

namespace Tomahawk.Runtime.Logic.UI
{
    public class XUIButton : XUIPlaceableControl
    {
        #region lifetime
        [XmlElement("UnselectedImage")]
        public ImageComponent ImageUnselected;

        [XmlElement("SelectedImage")]
        public ImageComponent ImageSelected;

        [XmlElement("PressedImage")]
        public ImageComponent ImagePressed;

        [XmlElement("Text")]
        public TextComponent TextComponent;

        protected enum ControlStates { Unselected, Selected, Pressed };

        protected ControlStates currentState = ControlStates.Unselected;

        /// <summary>
        /// When false, selected text keeps the plain selected colour that setTextColor applies.
        /// </summary>
        [XmlAttribute("animate")]
        public bool AnimateOnSelect = true;

        /// <summary>
        /// Seconds for one leg of the colour pulse, from one colour to the other.
        /// </summary>
        [XmlAttribute("animduration")]
        public float AnimationDuration = 0.75f;

        public XUIButton()
        {
            TextComponent = new TextComponent();

            ImageUnselected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImageSelected.ResourcePool = ResourceManager.ResourcePool.GameState;
            ImagePressed.ResourcePool = ResourceManager.ResourcePool.GameState;
        }

        /// <summary>
        /// Components are initialized on the scene's canvas layer before changeState sets their
        /// visibility and colour and before their positions are passed.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
 
            //initialize
            ImagePressed.Initialize(ParentUIScene.CanvasLayer);
            ImageSelected.Initialize(ParentUIScene.CanvasLayer);
            ImageUnselected.Initialize(ParentUIScene.CanvasLayer);
            TextComponent.Initialize(ParentUIScene.CanvasLayer);

            changeState(ControlStates.Unselected);
            //position
            passPositionToSprites();
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();
            // The text area spans the whole control position, not a sub-rectangle.
            TextComponent.TextSize = new Vector2(Position.Width, Position.Height);
            TextComponent.SetUpText();
        }

        /// <summary>
        /// Only entering Selected seeds the pulse. It starts at the selected colour, heads toward
        /// the alternate one with a full duration, and requests updates. Other states leave the
        /// pulse fields alone, since those fields are read only while the button is Selected.
        /// </summary>
        protected void changeState(ControlStates newState)
        {
            currentState = newState;

            if (newState == ControlStates.Selected)
            {
                aColor = TextComponent.TextStyle.SelectedColor;
                bColor = TextComponent.TextStyle.SelectedAltColor;
                colorAnimTimeLeft = AnimationDuration;
                UpdateRequired = true;
            }
            setSpriteVisibility();
            setTextColor();
        }

        private void setSpriteVisibility()
        {
            // A hidden button keeps all images hidden; OnChangeVisibility calls this again when
            // the button is shown, so the current state's image appears then.
            if (!this.Visible) return;
            switch (currentState)
            {
                case ControlStates.Pressed:
                    ImagePressed.SetVisibility(true);
                    ImageSelected.SetVisibility(false);
                    ImageUnselected.SetVisibility(false);
                    break;
                case ControlStates.Selected:
                    ImagePressed.SetVisibility(false);
                    ImageSelected.SetVisibility(true);
                    ImageUnselected.SetVisibility(false);
                    break;
                case ControlStates.Unselected:
                    ImagePressed.SetVisibility(false);
                    ImageSelected.SetVisibility(false);
                    ImageUnselected.SetVisibility(true);
                    break;
            }
        }

        private void setTextColor()
        {
            switch (currentState)
            {
                case ControlStates.Pressed:
                    TextComponent.SetFontColor(ref TextComponent.TextStyle.PressedColor);
                    break;
                case ControlStates.Unselected:
                    TextComponent.SetFontColor(ref TextComponent.TextStyle.DefaultColor);
                    break;
                case ControlStates.Selected:
                    TextComponent.SetFontColor(ref TextComponent.TextStyle.SelectedColor);
                    break;
             }
        }

        /// <summary>
        /// Hiding turns off every component. Showing re-applies the image and colour of the current
        /// state rather than making all images visible.
        /// </summary>
        protected override void OnChangeVisibility(bool newValue)
        {
             base.OnChangeVisibility(newValue);
             if (!newValue)
             {
                 ImagePressed.SetVisibility(false);
                 ImageSelected.SetVisibility(false);
                 ImageUnselected.SetVisibility(false);
                 TextComponent.SetVisibility(false);
             }
             else
             {
                 setSpriteVisibility();
                 TextComponent.SetVisibility(true);
                 setTextColor();
             }
        }
        #endregion
        #region positioning
        protected override void OnPrepareSpritesForRendering()
        {
            base.OnPrepareSpritesForRendering();

            passPositionToSprites();
        }

        protected override void OnPositionChange()
        {
            base.OnPositionChange();
        }

        /// <summary>
        /// Images and text share the render rectangle, rotation and origin. The font scale is the
        /// mean of the two axis scales, so a render scale of (2,1) gives 1.5.
        /// </summary>
        private void passPositionToSprites()
        {
            ImagePressed.SetPosition(ref renderRect);
            ImageSelected.SetPosition(ref renderRect);
            ImageUnselected.SetPosition(ref renderRect);
            ImagePressed.SetRotation(renderRot, ref renderOrigin);
            ImageSelected.SetRotation(renderRot, ref renderOrigin);
            ImageUnselected.SetRotation(renderRot, ref renderOrigin);

            TextComponent.SetPosition(ref renderRect);
            TextComponent.SetFontScale(0.5f * (renderScale.X + renderScale.Y));
            TextComponent.SetRotation(renderRot, ref renderOrigin);
        }

        #endregion
        #region activation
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

        public event ControlUserActivation ButtonPressed;

        /// <summary>
        /// The state changes before the event fires, so handlers see the pressed state;
        /// pressedLeftTime sets a 0.1 s pressed look.
        /// </summary>
        protected override void OnUserActivate()
        {
            base.OnUserActivate();
            changeState(ControlStates.Pressed);
            UpdateRequired = true;
            pressedLeftTime = 0.1f;

            if (ButtonPressed != null)
            {
                ButtonPressed(this);
            }
        }
        #endregion
        #region logic
        /// <summary>
        /// Counts the pressed timer down. Once it drops below zero, the button returns to Selected
        /// if it is still focused, otherwise to Unselected.
        /// </summary>
        private void handlePressedTime(float elapsedTime)
        {
            pressedLeftTime -= elapsedTime;
            if (pressedLeftTime < 0f)
            {
                pressedLeftTime = 0f;
                if (Focused)
                {
                    changeState(ControlStates.Selected);
                }
                else
                {
                    changeState(ControlStates.Unselected);
                }
            }
        }

        /// <summary>
        /// aColor is the colour at the start of a pulse leg and bColor the colour at its end; the
        /// two swap when each leg ends.
        /// </summary>
        private XStyleManager.FontColor aColor, bColor;
        private float colorAnimTimeLeft;
        private float pressedLeftTime;

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // This check runs before the Selected branch. On the frame a press ends and the state
            // becomes Selected, the pulse also advances once by the same elapsed time.
            if (currentState == ControlStates.Pressed)
            {
                handlePressedTime(elapsedTime);
            }


            if (currentState == ControlStates.Selected)
            {
                animateSelectionColorChange(elapsedTime);
            }
        }


        /// <summary>
        /// Reused on every frame and passed by ref, so no new colour is built per frame.
        /// </summary>
        private XStyleManager.FontColor _interpColor = new XStyleManager.FontColor();
        /// <summary>
        /// interpVal falls from 1 to 0 as the timer drains, moving the text from aColor to bColor.
        /// At expiry the colours swap and the timer restarts, so the colour ping-pongs. Example:
        /// duration 0.75 with 0.25 left gives 1/3; aColor.R 255 and bColor.R 0 give 85. The byte
        /// cast truncates, and no colour is written on the swap frame.
        /// </summary>
        private void animateSelectionColorChange(float elapsedTime)
        {
            if (!AnimateOnSelect)
                return;

            colorAnimTimeLeft -= elapsedTime;

            if (colorAnimTimeLeft < 0f)
            {
                XStyleManager.FontColor temp = aColor;
                aColor = bColor;
                bColor = temp;
                colorAnimTimeLeft = AnimationDuration;
                return;
            }

            float interpVal = colorAnimTimeLeft / AnimationDuration;

            _interpColor.R = (byte)(bColor.R + (aColor.R - bColor.R) * interpVal);
            _interpColor.G = (byte)(bColor.G + (aColor.G - bColor.G) * interpVal);
            _interpColor.B = (byte)(bColor.B + (aColor.B - bColor.B) * interpVal);
            _interpColor.A = (byte)(bColor.A + (aColor.A - bColor.A) * interpVal);

            TextComponent.SetFontColor(ref _interpColor);
        }
        #endregion

        #region existence
        /// <summary>
        /// Each of the four components is destroyed along with the control.
        /// </summary>
        public override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            ImageSelected.Destroy();
            ImagePressed.Destroy();
            ImageUnselected.Destroy();
            TextComponent.Destroy();
        }

        /// <summary>
        /// The button is ready only when the base and all four components report ready; &amp;&amp;
        /// stops at the first one that is not.
        /// </summary>
        protected override bool checkResourcesReady()
        {
            return base.checkResourcesReady() &&
                ImagePressed.IsReady() &&
                ImageSelected.IsReady() &&
                ImageUnselected.IsReady() &&
                TextComponent.IsReady();
        }

        /// <summary>
        /// The new alpha is copied to each image and to the text.
        /// </summary>
        protected override void OnAlphaChange(byte newAlpha)
        {
             base.OnAlphaChange(newAlpha);
             ImageSelected.Alpha = newAlpha;
             ImagePressed.Alpha = newAlpha;
             ImageUnselected.Alpha = newAlpha;
             TextComponent.Alpha = newAlpha;
        }

        #endregion
    }
}
