/*
 * Base for canvas sprites that load as resources, holding the draw state that subclasses read in
 * Render. Changing Depth or EffectChannel notifies OnInvalidateRenderBatch subscribers; the public
 * fields change silently.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Tomahawk.Runtime.Resources;

namespace Tomahawk.Runtime.Canvas.Sprite
{
	public abstract class Sprite : LoadableResource, ICanvasPrimitive
	{
		public delegate void OnInvalidateRenderBatchDelegate(Sprite sprite);
		private OnInvalidateRenderBatchDelegate _invalidateRenderBatch;
		public event OnInvalidateRenderBatchDelegate OnInvalidateRenderBatch
		{
			add { _invalidateRenderBatch += value; }
			remove { _invalidateRenderBatch -= value; }
		}

		public abstract void Render(SpriteBatch spriteBatch);

		public Rectangle DestinationRectangle;
		public Rectangle SourceRectangle;

		public Color Color = Color.White;

		private float depth = 0.0f;
		public float Depth
		{
			get { return depth; }
			set
			{
				// Fires only when a subscriber exists and the value really changes, and it fires
				// before the assignment, so a handler reading Depth still sees the old value.
				if (_invalidateRenderBatch != null && depth != value)
				{
					_invalidateRenderBatch(this);
				}

				depth = value;
			}
		}

		public SpriteEffects Effect = SpriteEffects.None;

		private bool visible = true;
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		private string effectChannel = "Default";
		public string EffectChannel
		{
			get { return effectChannel; }
			set
			{
				// Same rule as Depth: an equal string raises nothing, and handlers see the
				// previous channel.
				if (_invalidateRenderBatch != null && effectChannel != value)
				{
					_invalidateRenderBatch(this);
				}

				effectChannel = value;
			}
		}

		protected Sprite()
		{

		}

		protected abstract override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager);

	}

}
