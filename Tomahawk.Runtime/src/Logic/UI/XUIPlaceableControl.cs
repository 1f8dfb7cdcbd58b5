using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// A control with a position on the canvas, an alpha, and focus handling. The focus references
    /// name the controls that the scene moves focus to with up, down, left and right.
    /// </summary>
    public class XUIPlaceableControl : XUIControl
    {
        #region Types

        /// <summary>
        /// UINames of the neighbour controls; an empty or missing name means no neighbour.
        /// </summary>
        public struct FocusReferenceNames
        {
            [XmlAttribute("up")]
            public string Up;

            [XmlAttribute("down")]
            public string Down;

            [XmlAttribute("left")]
            public string Left;

            [XmlAttribute("right")]
            public string Right;
        }

        #endregion

        #region Fields

        [XmlElement("Position")]
        public PositioningInfo Position = new PositioningInfo();

        [XmlElement("Focus")]
        public FocusReferenceNames FocusReferences;

        /// <summary>
        /// Rendering values worked out from Position by the layout pass, in virtual-canvas units.
        /// </summary>
        protected Rectangle renderRect;
        protected float renderRot;
        protected Vector2 renderOrigin;
        protected Vector2 renderScale = Vector2.One;

        private bool canHaveFocus = true;
        private bool canActivate = true;
        private bool canNavigateHorizontally = true;
        private bool focused;
        private byte alpha = 255;

        #endregion

        #region Properties

        /// <summary>
        /// Images and labels turn it off, so the scene never gives them focus.
        /// </summary>
        [XmlIgnore]
        public bool CanHaveFocus
        {
            get { return this.canHaveFocus; }
            protected set { this.canHaveFocus = value; }
        }

        [XmlIgnore]
        public bool CanActivate
        {
            get { return this.canActivate; }
            set { this.canActivate = value; }
        }

        [XmlIgnore]
        public bool CanNavigateHorizontally
        {
            get { return this.canNavigateHorizontally; }
            set { this.canNavigateHorizontally = value; }
        }

        [XmlIgnore]
        public bool CanNavigateVertically
        {
            get { return true; }
        }

        [XmlIgnore]
        public bool Focused
        {
            get { return this.focused; }
        }

        [XmlIgnore]
        public byte Alpha
        {
            get { return this.alpha; }
            set
            {
                this.alpha = value;
                this.OnAlphaChange(value);
            }
        }

        #endregion

        #region Focus and activation

        public event FocusDelegate HasGotFocus;
        public event FocusDelegate HasLostFocus;

        public void Focus()
        {
            this.Focus(false);
        }

        /// <summary>
        /// Takes the focus of the parent scene, which unfocuses the control that had it. Reverse
        /// tells that the focus came backwards (up or previous).
        /// </summary>
        public void Focus(bool reverse)
        {
            this.ParentUIScene.SetFocusedControl(this);
            this.focused = true;
            this.OnFocus();
            if (this.HasGotFocus != null)
            {
                this.HasGotFocus(this);
            }
        }

        public void Unfocus()
        {
            this.focused = false;
            this.OnUnfocus();
            if (this.HasLostFocus != null)
            {
                this.HasLostFocus(this);
            }
        }

        public void UserActivate()
        {
            this.OnUserActivate();
        }

        protected virtual void OnFocus()
        {
        }

        protected virtual void OnUnfocus()
        {
        }

        protected virtual void OnUserActivate()
        {
        }

        #endregion

        #region Position and rendering

        public void SetPosition(float x, float y)
        {
            this.Position.Left = x;
            this.Position.Top = y;
            this.OnPositionChange();
        }

        public void SetPosition(float x, float y, float width, float height)
        {
            this.Position.Width = width;
            this.Position.Height = height;
            this.SetPosition(x, y);
        }

        protected virtual void OnPositionChange()
        {
        }

        protected virtual void OnAlphaChange(byte newAlpha)
        {
        }

        /// <summary>
        /// Called by the layout pass after renderRect is worked out, to pass it to the sprites.
        /// </summary>
        protected virtual void OnPrepareSpritesForRendering()
        {
        }

        protected override void OnPreRender()
        {
            this.renderRect = new Rectangle((int)this.Position.Left, (int)this.Position.Top, (int)this.Position.Width, (int)this.Position.Height);
            this.OnPrepareSpritesForRendering();
            base.OnPreRender();
        }

        #endregion
    }
}
