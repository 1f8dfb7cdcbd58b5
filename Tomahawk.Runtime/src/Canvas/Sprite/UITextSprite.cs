using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Canvas.Sprite
{
    /// <summary>
    /// Text drawn with the SpriteFont of a text style. The destination rectangle's corner is the
    /// anchor: Left/Top aligned text starts there (plus the margin), Centered text is centred on
    /// it, Right/Bottom aligned text ends there (minus the margin). With WordWrap the text is
    /// broken into lines that fit the rectangle's width.
    /// </summary>
    public class UITextSprite : Sprite
    {
        private XStyleManager.TextStyle style;
        private SpriteFont font;

        public string Text = "";
        public bool WordWrap;
        public float Scale = 1.0f;
        public float Rotation;
        public Vector2 Origin;

        /// <summary>
        /// Multiplies the alpha of the text and shadow colours.
        /// </summary>
        public byte Alpha = 255;

        private string wrappedSource;
        private float wrappedWidth;
        private string wrappedText;

        public UITextSprite(XStyleManager.TextStyle style, ResourceManager.ResourcePool pool)
        {
            this.resourcePool = pool;
            this.style = style;
        }

        private Rectangle _screenRectangle = new Rectangle();
        public override void Render(SpriteBatch spriteBatch)
        {
            // Like UISprite, a font whose texture was unloaded is skipped rather than drawn.
            if (this.font == null || this.font.Texture.IsDisposed || this.Text == null)
                return;

            Engine.Instance.CanvasManager.ApplyVirtualCanvas(ref this.DestinationRectangle, ref this._screenRectangle);
            float canvasScale = Engine.Instance.VirtualCanvasScale.X;
            float scale = this.Scale * canvasScale;

            string text = this.Text;
            if (this.WordWrap)
                text = this.wrap(this._screenRectangle.Width - 2 * this.style.Margin.Horizontal * canvasScale, scale);

            // 0 for Left/Top, 0.5 for Centered, 1 for Right/Bottom
            float alignX = (int)this.style.Alignment.HorizontalAlign * 0.5f;
            float alignY = (int)this.style.Alignment.VerticalAlign * 0.5f;
            Vector2 size = this.font.MeasureString(text) * scale;
            Vector2 position = new Vector2(
                this._screenRectangle.X + this.style.Margin.Horizontal * canvasScale * (1 - 2 * alignX) - size.X * alignX,
                this._screenRectangle.Y + this.style.Margin.Vertical * canvasScale * (1 - 2 * alignY) - size.Y * alignY);

            if (this.style.Shadow.Enabled)
            {
                XStyleManager.FontColor shadow = this.style.ShadowColor;
                Vector2 offset = new Vector2(this.style.Shadow.HorizontalDisplacement, this.style.Shadow.VerticalDisplacement) * canvasScale;
                spriteBatch.DrawString(this.font, text, position + offset, this.fade(new Color(shadow.R, shadow.G, shadow.B, shadow.A)),
                    this.Rotation, this.Origin, scale, this.Effect, this.Depth);
            }
            spriteBatch.DrawString(this.font, text, position, this.fade(this.Color), this.Rotation, this.Origin, scale, this.Effect, this.Depth);
        }

        private Color fade(Color color)
        {
            color.A = (byte)(color.A * this.Alpha / 255);
            return color;
        }

        /// <summary>
        /// Breaks Text at spaces into lines no wider than width pixels; kept until Text or the width
        /// changes.
        /// </summary>
        private string wrap(float width, float scale)
        {
            if (this.Text != this.wrappedSource || width != this.wrappedWidth)
            {
                StringBuilder result = new StringBuilder();
                string line = "";
                foreach (string word in this.Text.Split(' '))
                {
                    string candidate = (line.Length == 0) ? word : line + " " + word;
                    if (line.Length > 0 && this.font.MeasureString(candidate).X * scale > width)
                    {
                        result.Append(line).Append('\n');
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                this.wrappedText = result.Append(line).ToString();
                this.wrappedSource = this.Text;
                this.wrappedWidth = width;
            }
            return this.wrappedText;
        }

        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            // A style without a font draws nothing.
            if (this.style.FontAsset != null && this.style.FontAsset != "")
                this.font = contentManager.Load<SpriteFont>(this.style.FontAsset);
            return true;
        }
    }
}
