/*
 * Draws a DynamicTexture through SpriteBatch, converting DestinationRectangle from virtual-canvas
 * to screen coordinates on every Render and rotating the image about Origin. OnLoad sets the
 * source rectangle to the whole texture, so the full image is drawn unless SourceRectangle is
 * changed later. Nothing is drawn while the texture's DrawTexture is disposed.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Rendering.Objects;

namespace Tomahawk.Runtime.Canvas.Sprite
{
    public class UIDynamicSprite
        : Sprite
    {
        #region private members

        private DynamicTexture dynamicTexture = null;

        /// <summary>
        /// Pivot in source-texture pixels, as SpriteBatch.Draw expects; (0,0) rotates about the
        /// top-left corner.
        /// </summary>
        private Vector2 origin = new Vector2(0, 0);
        /// <summary>
        /// Angle in radians passed straight to SpriteBatch.Draw.
        /// </summary>
        private float rotation = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Output buffer for ApplyVirtualCanvas, overwritten on every Render before it is drawn.
        /// </summary>
        private Rectangle _screenRectangle = new Rectangle();

        public UIDynamicSprite(DynamicTexture texture)
        {
            this.EffectChannel = "Default";
            this.dynamicTexture = texture;
        }

        #endregion

        #region Sprite properties and access

        /// <summary>
        /// Read live from the texture on every access, so it reflects the texture's current size.
        /// </summary>
        public float OriginalHeigth
        {
            get
            {
                return this.dynamicTexture.Height;
            }
        }

        public float OriginalWidth
        {
            get
            {
                return this.dynamicTexture.Width;
            }
        }

        public Vector2 Origin
        {
            get
            {
                return this.origin;
            }
            set
            {
                this.origin = value;
            }
        }
        public float Rotation
        {
            get
            {
                return this.rotation;
            }
            set
            {
                this.rotation = value;
            }
        }

        #endregion

        #region Rendering

        public override void Render(SpriteBatch spriteBatch)
        {
            if (!this.dynamicTexture.DrawTexture.IsDisposed)
            {
                // DestinationRectangle stays in virtual-canvas units; only the screen-space copy
                // goes to SpriteBatch.
                Engine.Instance.CanvasManager.ApplyVirtualCanvas(ref DestinationRectangle
                , ref _screenRectangle);
                
                spriteBatch.Draw(this.dynamicTexture.DrawTexture
                    
            , this._screenRectangle
            , this.SourceRectangle
            , this.Color
            , this.rotation
            , this.origin
            , this.Effect
            , this.Depth);
            }
        }

        #endregion

        #region Resouce Loading
        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            // Taken once at load from the texture's size at that moment; a later change in texture
            // size does not update it.
            SourceRectangle = new Rectangle(0, 0, dynamicTexture.Width, dynamicTexture.Height);

            return true;
        }
        #endregion
    }
}
