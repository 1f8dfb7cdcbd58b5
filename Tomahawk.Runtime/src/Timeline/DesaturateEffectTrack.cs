/*
 * A sprite effect track that feeds a saturation value, read from a curve over time, to a
 * desaturation shader. OnLoad loads the curve named by the Saturation element, Update evaluates it
 * at the given time, and OnLoadEffectParameters passes the result to the shader.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Timeline
{
	public class DesaturateEffectTrack : SpriteEffectTrack
	{
		public DesaturateEffectTrack() { }
		public DesaturateEffectTrack(String name) : base(name) { }
		[XmlElement("Saturation")]
		public String saturation = "";
		/// <summary>
		/// Starts at 1.0, which the shader receives until Update first evaluates the curve.
		/// </summary>
		private float value = 1.0f;
		private Curve curveSaturation = new Curve();

		protected override String GetEffectFile()
		{
			return "Tomahawk.Content\\SpriteEffects\\DesaturateEffect";
		}

		protected override void OnLoadEffectParameters(Effect effect)
		{
			effect.Parameters["Saturation"].SetValue(value);
		}

		protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
		{
			curveSaturation = LoadCurve(contentManager, saturation);
			return base.OnLoad(graphics, contentManager);
		}

		public override void SortKeys() { }

		public override bool Update(float time)
		{
			// Reports false when LoadCurve produced no curve, leaving the previous value in place.
			if(curveSaturation == null) return false;
			value = curveSaturation.Evaluate(time);
			return true;
		}
	}
}
