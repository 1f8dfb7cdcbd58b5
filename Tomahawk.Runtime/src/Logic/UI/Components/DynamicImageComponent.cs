using System;
using Tomahawk.Runtime.Canvas.Sprite;
using Tomahawk.Runtime.Rendering.Objects;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Resources;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Tomahawk.Runtime.Canvas;

namespace Tomahawk.Runtime.Logic.UI.Components
{
    /// <summary>
    /// A struct, so copies do not share state: calling Initialize or Destroy on a copy leaves the
    /// original's sprite unchanged.
    /// </summary>
    public struct DynamicImageComponent
    {
        /// <summary>
        /// Dynamic sprite height
        /// </summary>
        [XmlAttribute("height")]
        public int Height;

        /// <summary>
        /// Dynamic Sprite Width
        /// </summary>
        [XmlAttribute("width")]
        public int Width;

        /// <summary>
        /// Throws if called before Initialize, since the texture is created there.
        /// </summary>
        public byte[] PixelData {  get { return dynTexture.Buffer; } }

		/// <summary>
		/// Unlike SourceRectangle, this does not check for a missing sprite and throws before
		/// Initialize or after Destroy.
		/// </summary>
		public float OriginalHeight { get { return sprite.OriginalHeigth; } }

		public float OriginalWidth { get { return sprite.OriginalWidth; } }

		public Rectangle SourceRectangle 
		{
			get 
			{ 
				return ( null != sprite ) ? sprite.SourceRectangle : 
											Rectangle.Empty; 
			}
			set 
			{
				if( null != sprite )
					sprite.SourceRectangle = value;
			}
		}

        private DynamicTexture dynTexture;

        private UIDynamicSprite sprite;

        private CanvasManager.CanvasLayers canvasLayer;

        public void SetEffect(SpriteEffects effect)
        {
            if (null != sprite) sprite.Effect = effect;
        }

        /// <summary>
        /// Initialize and create the sprite
        /// </summary>
        public void Initialize(CanvasManager.CanvasLayers canvasLayer)
        {
            this.canvasLayer = canvasLayer;
            createSprite(canvasLayer);
        }

        /// <summary>
		/// Create sprite
		/// </summary>
		private void createSprite(CanvasManager.CanvasLayers canvasLayer)
        {
            // Width and Height must be set, usually by deserialization, before Initialize.
            dynTexture = new DynamicTexture(Width, Height);

            sprite = new UIDynamicSprite(dynTexture);
            // The sprite is drawn only once it is added to the layer's renderer; Destroy removes
            // it from the same layer.
            Engine.Instance.CanvasManager.GetUISpriteRenderer(canvasLayer).AddPrimitive(sprite);
        }

        /// <summary>
        /// Set the visibilty of the sprite
        /// </summary>
        public void SetVisibility(bool value) { if (null != sprite) sprite.Visible = value; }

        /// <summary>
        /// Set position
        /// </summary>
        public void SetPosition(ref Rectangle rect)
        {
            if (null != sprite)
            {
                sprite.DestinationRectangle.X = rect.X;
                sprite.DestinationRectangle.Y = rect.Y;
                sprite.DestinationRectangle.Width = rect.Width;
                sprite.DestinationRectangle.Height = rect.Height;
            }
        }

        /// <summary>
        /// Set rotation
        /// </summary>
        public void SetRotation(float rotation, ref Vector2 origin)
        {
            if (null != sprite)
            {
                sprite.Rotation = rotation;
                sprite.Origin = origin;
            }
        }

        /// <summary>
        /// Set depth
        /// </summary>
        public void SetDepth(float depth) { if (null != sprite) sprite.Depth = depth; }

        /// <summary>
        /// Return true if the sprite is created otherwise false
        /// </summary>
        public bool IsValid() { return (null != sprite);  }

        /// <summary>
        /// Destroy the sprite
        /// </summary>
        public void Destroy()
        {
            destroySprite();
        }

        /// <summary>
        /// Destroy the sprite
        /// </summary>
        private void destroySprite()
        {
            if (null != sprite)
                Engine.Instance.CanvasManager.GetUISpriteRenderer(canvasLayer).RemovePrimitive(sprite);
            // The texture is kept, so SetDirty and PixelData still work after Destroy.
            sprite = null;
        }

        /// <summary>
        /// Return true if the sprite is ready
        /// </summary>
        public bool IsReady()
        {
			// Without a sprite this reports ready, so a component that was never initialized does
			// not block loading.
			bool result = true;
			if (null != sprite)
				result = sprite.IsReady;
			return result;
        }

		/// <summary>
		/// Gets or sets the alpha value of the sprite
		/// </summary>
		public byte Alpha 
		{
			get
			{
				// Reports zero alpha when there is no sprite.
				return ( null != sprite ) ? sprite.Color.A : (byte)0;
			}
			set
			{
				if( null != sprite )
					sprite.Color.A = value;
			}
		}

        /// <summary>
        /// Set the color of the sprite
        /// </summary>
        public void SetColor(ref XStyleManager.FontColor color)
        {
            if (null != sprite)
            {
                sprite.Color.A = color.A;
                sprite.Color.B = color.B;
                sprite.Color.G = color.G;
                sprite.Color.R = color.R;
            }
        }

        /// <summary>
        /// Set dirty the buffer
        /// </summary>
        public void SetDirty()
        {
            // Call after changing PixelData so the texture is uploaded again.
            dynTexture.SetDirty();
        }
    }
}
