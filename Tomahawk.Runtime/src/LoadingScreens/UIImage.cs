/*
 * A UI control that draws one texture, optionally chosen per language. Load resolves the texture
 * name, through the localization manager when Localized or as written otherwise, and loads it
 * through the content manager. When localized, Load also subscribes to language changes and keeps
 * the manager so the texture can be reloaded later. Localize reloads only when the resolved name
 * actually changes. Render blends the control colour with the canvas overlay, applies flip flags,
 * maps the rectangle through the virtual canvas and draws.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Tomahawk.Runtime.Localization;

namespace Tomahawk.Runtime.LoadingScreens
{
	public sealed class UIImage : UIControl
	{
		[XmlAttribute("FlipHorizontally")]
		public bool FlipHorizontally;
		[XmlAttribute("FlipVertically")]
		public bool FlipVertically;
		private String localizedTextureName;
		private Texture2D texture;
		[XmlElement("Color")]
		public Color Color = Color.White;
		[XmlElement("Texture")]
		public String TextureName = "";
		/// <summary>
		/// Set only for localized images, so the language-change handler, which receives no
		/// manager, can reload the texture.
		/// </summary>
		private ContentManager tempManager;

		internal override void Load(ContentManager contentManager, LocalizationManager localizationManager)
		{
			if(Localized)
			{
				localizationManager.GetLocalizedString(TextureName, out localizedTextureName);
				localizationManager.LanguageChanged += new LanguageChangedDelegate(localizationManager_LanguageChanged);
				tempManager = contentManager;
			}
			else
			{
				localizedTextureName = TextureName;
			}
			texture = contentManager.Load<Texture2D>(localizedTextureName);
			base.Load(contentManager, localizationManager);
		}

		private void localizationManager_LanguageChanged(LocalizationManager.Language newLanguage)
		{
			Engine.Instance.LocalizationManager.GetLocalizedString(TextureName, out localizedTextureName);
			texture = tempManager.Load<Texture2D>(localizedTextureName);
		}

		internal override void Localize(ContentManager contentManager, LocalizationManager localizationManager)
		{
			if(Localized)
			{
				String oldString = localizedTextureName;
				localizationManager.GetLocalizedString(TextureName, out localizedTextureName);
				// The comparison ignores case, so names differing only in letter case do not
				// trigger a reload.
				if(String.Compare(oldString, localizedTextureName, true) != 0)
				{
					// The content manager owns the old texture and gives it back if the language
					// returns, so it is left to the manager rather than disposed here.
					texture = contentManager.Load<Texture2D>(localizedTextureName);
				}
			}
			base.Localize(contentManager, localizationManager);
		}

		internal override void Render(UICanvas canvas, SpriteBatch spriteBatch)
		{
			// A disposed texture is skipped entirely rather than drawn.
			if(!texture.IsDisposed)
			{
				Color tint = Color.White;
				// Each channel is the product of overlay and control colour scaled back to 0..255:
				// overlay 128 with colour 128 gives 128*128/255 = 64.25, truncated to 64.
				tint.R = (byte)(canvas.overlayColor.R * Color.R / 255.0f);
				tint.G = (byte)(canvas.overlayColor.G * Color.G / 255.0f);
				tint.B = (byte)(canvas.overlayColor.B * Color.B / 255.0f);
				tint.A = (byte)(canvas.overlayColor.A * Color.A / 255.0f);

				SpriteEffects spriteEffects = SpriteEffects.None;
				spriteEffects |= FlipHorizontally ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
				spriteEffects |= FlipVertically ? SpriteEffects.FlipVertically : SpriteEffects.None;
				// Fills ScreenRectangle from RenderRectangle before it is used by Draw.
				canvas.ApplyVirtualCanvas(ref RenderRectangle, ref ScreenRectangle);
				spriteBatch.Draw(texture, ScreenRectangle, null, tint, RenderRotation, RenderOrigin, spriteEffects, Depth);
			}
		}
	}
}
