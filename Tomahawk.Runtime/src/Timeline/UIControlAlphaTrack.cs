/*
 * Timeline track that drives a placeable UI control's alpha from a curve, named by the Alpha XML
 * element and loaded in OnLoad.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Tomahawk.Runtime.Logic.UI;

namespace Tomahawk.Runtime.Timeline
{
	public sealed class UIControlAlphaTrack : BaseTrack
	{
		[XmlElement("Alpha")]
		public string alpha = "";
		private Curve curveAlpha = null;

		public UIControlAlphaTrack()
		{

		}

		public UIControlAlphaTrack(string name)
			: base (name)
		{

		}

		protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
		{
			this.curveAlpha = this.LoadCurve(contentManager, this.alpha);

			return base.OnLoad(graphics, contentManager);
		}

		public override void SortKeys()
		{

		}

		public override bool Update(float time)
		{
			// Returns false without touching the target when the curve is missing or the target is
			// not an XUIPlaceableControl.
			if (this.curveAlpha == null)
				return false;

			XUIPlaceableControl uiControl = this.target as XUIPlaceableControl;

			if (uiControl != null)
			{
				// Curve values 0–1 map to 0–255; Math.Round rounds halves to even, so 0.5 gives
				// 127.5, then 128.
				byte result = (byte) Math.Round( 0xFF * curveAlpha.Evaluate(time) );

				uiControl.Alpha = result;
				
				return true;
			}

			return false;
		}
	}
}
