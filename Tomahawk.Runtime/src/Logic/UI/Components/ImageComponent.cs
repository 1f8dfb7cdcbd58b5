using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Canvas;
using Tomahawk.Runtime.Canvas.Sprite;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Logic.UI.Components
{
    /// <summary>
    /// A texture drawn on the canvas through a UISprite. A struct, so it is used as a field and
    /// Initialize and Destroy must be called on that same field. Without a texture name no sprite
    /// is made and every call does nothing.
    /// </summary>
    public struct ImageComponent
    {
        /// <summary>
        /// Texture asset name
        /// </summary>
        [XmlAttribute("texture")]
        public string textureAsset;

        [XmlAttribute("pool")]
        public ResourceManager.ResourcePool ResourcePool;

        [XmlAttribute("effectChannel")]
        public string effectChannel;

        private UISprite sprite;
        private CanvasManager.CanvasLayers canvasLayer;

        /// <summary>
        /// Creates the sprite and adds it to the layer's renderer; it loads with the pool.
        /// </summary>
        public void Initialize(CanvasManager.CanvasLayers canvasLayer)
        {
            this.canvasLayer = canvasLayer;
            if (this.textureAsset != null && this.textureAsset != "")
            {
                this.sprite = new UISprite(this.textureAsset, this.effectChannel == null ? "Default" : this.effectChannel, this.ResourcePool);
                Engine.Instance.CanvasManager.GetUISpriteRenderer(canvasLayer).AddPrimitive(this.sprite);
            }
        }

        /// <summary>
        /// Removes the sprite from the renderer
        /// </summary>
        public void Destroy()
        {
            if (null != this.sprite)
                Engine.Instance.CanvasManager.GetUISpriteRenderer(this.canvasLayer).RemovePrimitive(this.sprite);
            this.sprite = null;
        }

        /// <summary>
        /// True when there is no sprite or its texture is loaded
        /// </summary>
        public bool IsReady()
        {
            return (null == this.sprite) || this.sprite.IsReady;
        }

        public void SetVisibility(bool value) { if (null != this.sprite) this.sprite.Visible = value; }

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

        public void SetDepth(float depth) { if (null != this.sprite) this.sprite.Depth = depth; }

        /// <summary>
        /// Gets or sets the alpha of the sprite; zero when there is no sprite
        /// </summary>
        [XmlIgnore]
        public byte Alpha
        {
            get { return (null != this.sprite) ? this.sprite.Color.A : (byte)0; }
            set { if (null != this.sprite) this.sprite.Color.A = value; }
        }
    }
}
