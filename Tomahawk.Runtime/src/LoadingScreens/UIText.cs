using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Tomahawk.Runtime.Localization;

namespace Tomahawk.Runtime.LoadingScreens
{
	/// <summary>
	/// A text drawn from its control's top-left corner with a SpriteFont. When Localized, a text
	/// starting with "##" is looked up on every draw, so it follows language changes.
	/// </summary>
	public sealed class UIText : UIControl
	{
		[XmlElement("Font")]
		public String FontName = "";
		[XmlElement("Text")]
		public String Text = "";
		[XmlElement("Color")]
		public Color FontColor = Color.White;
		private SpriteFont font;

		internal override void Load(ContentManager contentManager, LocalizationManager localizationManager)
		{
			font = contentManager.Load<SpriteFont>(FontName);
			base.Load(contentManager, localizationManager);
		}

		internal override void Render(UICanvas canvas, SpriteBatch spriteBatch)
		{
			String shownText = Text == null ? "" : Text;
			if (Localized && shownText.StartsWith("##"))
				Engine.Instance.LocalizationManager.GetLocalizedString(Text, out shownText);

			Color tint = new Color(canvas.overlayColor.ToVector4() * FontColor.ToVector4());
			canvas.ApplyVirtualCanvas(ref RenderRectangle, ref ScreenRectangle);
			spriteBatch.DrawString(font, shownText, new Vector2(ScreenRectangle.X, ScreenRectangle.Y), tint, RenderRotation, RenderOrigin,
				RenderScale * Engine.Instance.VirtualCanvasScale, SpriteEffects.None, Depth);
		}
	}
}
