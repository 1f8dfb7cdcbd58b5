using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Canvas;
using Tomahawk.Runtime.Canvas.Sprite;
using Tomahawk.Runtime.Localization;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Logic.UI.Components
{
    /// <summary>
    /// A text drawn on the canvas with the font, alignment, margins and colours of a named text
    /// style. Texts starting with "##" are localization keys unless Unlocalized is set.
    /// </summary>
    public class TextComponent
    {
        /// <summary>
        /// The text styles are read once from this archetype into the world object "XStyleManager".
        /// </summary>
        private const string StylesArchetype = @"Tomahawk.Content\Config\TextStyles.xml";

        #region Fields

        [XmlAttribute("text")]
        public string Text = "";

        [XmlAttribute("style")]
        public string StyleName = "";

        [XmlAttribute("unlocalized")]
        public bool Unlocalized;

        [XmlAttribute("wordwrap")]
        public bool bDoesWordWrap;

        /// <summary>
        /// Size of the control the text belongs to; wrapping uses the width given to SetPosition.
        /// </summary>
        [XmlIgnore]
        public Vector2 TextSize;

        private XStyleManager.TextStyle textStyle;
        private UITextSprite sprite;
        private CanvasManager.CanvasLayers canvasLayer;

        #endregion

        /// <summary>
        /// The style named by StyleName; an empty style (no font, transparent colours) when the name
        /// is empty or unknown. Set by Initialize.
        /// </summary>
        [XmlIgnore]
        public XStyleManager.TextStyle TextStyle
        {
            get { return this.textStyle; }
        }

        [XmlIgnore]
        public byte Alpha
        {
            get { return (null != this.sprite) ? this.sprite.Alpha : (byte)0; }
            set { if (null != this.sprite) this.sprite.Alpha = value; }
        }

        #region Lifetime

        public void Initialize(CanvasManager.CanvasLayers canvasLayer)
        {
            this.canvasLayer = canvasLayer;
            if (this.StyleName != null && this.StyleName != "")
            {
                XStyleManager styleManager = XWorld.Instance.GetObject("XStyleManager") as XStyleManager;
                if (styleManager == null)
                    styleManager = (XStyleManager)XWorld.Instance.CreateObject(typeof(XStyleManager), "XStyleManager", StylesArchetype);
                this.textStyle = styleManager.GetTextStyle(this.StyleName);
            }
            if (this.textStyle == null)
                this.textStyle = new XStyleManager.TextStyle();

            this.sprite = new UITextSprite(this.textStyle, ResourceManager.ResourcePool.GameState);
            this.SetFontColor(ref this.textStyle.DefaultColor);
            this.SetUpText();
            Engine.Instance.CanvasManager.GetUISpriteRenderer(canvasLayer).AddPrimitive(this.sprite);
            Engine.Instance.LocalizationManager.LanguageChanged += this.LocalizationManager_LanguageChanged;
        }

        public void Destroy()
        {
            if (null != this.sprite)
            {
                Engine.Instance.LocalizationManager.LanguageChanged -= this.LocalizationManager_LanguageChanged;
                Engine.Instance.CanvasManager.GetUISpriteRenderer(this.canvasLayer).RemovePrimitive(this.sprite);
            }
            this.sprite = null;
        }

        public bool IsReady()
        {
            return (null == this.sprite) || this.sprite.IsReady;
        }

        private void LocalizationManager_LanguageChanged(LocalizationManager.Language newLanguage)
        {
            this.SetUpText();
        }

        #endregion

        #region Text

        /// <summary>
        /// Passes Text, localized when it is a "##" key, to the sprite.
        /// </summary>
        public void SetUpText()
        {
            if (null == this.sprite)
                return;

            string shownText = (this.Text == null) ? "" : this.Text;
            if (!this.Unlocalized && shownText.StartsWith("##"))
                Engine.Instance.LocalizationManager.GetLocalizedString(this.Text, out shownText);

            this.sprite.Text = shownText;
            this.sprite.WordWrap = this.bDoesWordWrap;
        }

        public void SetText(string text)
        {
            this.Text = text;
            this.SetUpText();
        }

        #endregion

        #region Sprite settings

        /// <summary>
        /// Sets the text colour, keeping the alpha set through Alpha.
        /// </summary>
        public void SetFontColor(ref XStyleManager.FontColor color)
        {
            if (null != this.sprite)
                this.sprite.Color = new Color(color.R, color.G, color.B, color.A);
        }

        public void SetFontScale(float scale)
        {
            if (null != this.sprite)
                this.sprite.Scale = scale;
        }

        public void SetVisibility(bool value) { if (null != this.sprite) this.sprite.Visible = value; }

        /// <summary>
        /// The rectangle's corner anchors the text as its style aligns it; its width is the wrapping
        /// width.
        /// </summary>
        public void SetPosition(ref Rectangle rect)
        {
            if (null != this.sprite)
                this.sprite.DestinationRectangle = rect;
        }

        public void SetRotation(float rotation, ref Vector2 origin)
        {
            if (null != this.sprite)
            {
                this.sprite.Rotation = rotation;
                this.sprite.Origin = origin;
            }
        }

        #endregion
    }
}
