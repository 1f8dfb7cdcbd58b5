using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Tomahawk.Runtime.Canvas;

namespace Tomahawk.Runtime.LoadingScreens
{
	/// <summary>
	/// Draws a loading screen: a full-screen backdrop, then its controls grouped by effect channel
	/// and back to front by depth, in virtual-canvas units.
	/// </summary>
	public class UICanvas : IDisposable
	{
		/// <summary>
		/// Tint multiplied into every control's colour.
		/// </summary>
		public Color overlayColor = Color.White;

		private List<UIControl> controls = new List<UIControl>();
		private SpriteBatch spriteBatch;
		private Texture2D blank;

		public UICanvas(GraphicsDevice graphicsDevice)
		{
			spriteBatch = new SpriteBatch(graphicsDevice);
			blank = new Texture2D(graphicsDevice, 1, 1);
			blank.SetData(new Color[] { Color.White });
		}

		internal void AddSprite(UIControl control)
		{
			controls.Add(control);
		}

		public void ApplyVirtualCanvas(ref Rectangle virtualRect, ref Rectangle screenRect)
		{
			Engine.Instance.CanvasManager.ApplyVirtualCanvas(ref virtualRect, ref screenRect);
		}

		/// <summary>
		/// Sorts again when the layout pass reported a changed depth or channel.
		/// </summary>
		internal void Render(Color backgroundColor, bool resort)
		{
			if (resort)
				controls = controls.OrderBy(c => c.EffectChannel).ThenByDescending(c => c.Depth).ToList();

			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			spriteBatch.Draw(blank, spriteBatch.GraphicsDevice.Viewport.Bounds, backgroundColor);
			spriteBatch.End();

			string channel = null;
			Canvas.Sprite.SpriteEffect effect = null;
			foreach (UIControl control in controls)
			{
				if (!control.Visible)
					continue;
				if (control.EffectChannel != channel)
				{
					if (channel != null)
						UISpriteRenderer.EndChannel(spriteBatch, effect);
					channel = control.EffectChannel;
					effect = UISpriteRenderer.BeginChannel(spriteBatch, channel);
				}
				control.Render(this, spriteBatch);
			}
			if (channel != null)
				UISpriteRenderer.EndChannel(spriteBatch, effect);
		}

		public void Dispose()
		{
			spriteBatch.Dispose();
			blank.Dispose();
		}
	}
}
