/*
 * Sprite that draws one texture. OnLoad loads the texture by asset name through the content
 * manager and sets SourceRectangle to the whole image. Render maps DestinationRectangle through
 * the canvas manager's virtual canvas into screen space, then draws with rotation, origin, flip
 * effect and depth.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Canvas.Sprite
{
	public class UISprite : Sprite
	{
		private string textureAsset;
		private Texture2D texture;

		private float rotation;

		private Vector2 origin = new Vector2(0.0f, 0.0f);

		public UISprite(string textureAsset, string effectChannel, ResourceManager.ResourcePool pool)
		{
			this.resourcePool = pool;
			this.textureAsset = textureAsset;

			this.EffectChannel = effectChannel;
		}
		
		/// <summary>
		/// Reads the loaded texture, so OnLoad must have run first.
		/// </summary>
		public float OriginalHeigth
		{
			get { return texture.Height; }
		}

		public float OriginalWidth
		{
			get { return texture.Width; }
		}

		public Vector2 Origin
		{
			get { return this.origin; }
			set { this.origin = value; }
		}

		public float Rotation
		{
			get { return this.rotation; }
			set { this.rotation = value; }
		}

		/// <summary>
		/// Reused target for the virtual-to-screen mapping, filled by reference on each Render.
		/// </summary>
		private Rectangle _screenRectangle = new Rectangle();
		public override void Render(SpriteBatch spriteBatch)
		{
			if (!this.texture.IsDisposed)
			{
				Engine.Instance.CanvasManager.ApplyVirtualCanvas(ref this.DestinationRectangle, ref this._screenRectangle);

				spriteBatch.Draw(this.texture,
					this._screenRectangle,
					this.SourceRectangle,
					this.Color,
					rotation,
					this.origin,
					this.Effect,
					this.Depth);
			}
		}

		protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
		{
			this.texture = contentManager.Load<Texture2D>(this.textureAsset);
			// Every load resets the source to the full texture, replacing any cropping set before
			// loading.
			this.SourceRectangle = new Rectangle(0, 0, this.texture.Width, this.texture.Height);
			return true;
		}
	}
}
