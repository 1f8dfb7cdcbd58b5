/*
 * Sprite-effect track that animates brightness, contrast and a grayscale or sepia filter level
 * over time. OnLoad loads one curve per value, using the asset names held in the XML fields.
 * Update evaluates each curve at the given time, or falls back to that value's default.
 * OnLoadEffectParameters then copies the latest values into the effect.
 */
#region Using directives

#region System
#endregion

#region XNA Framework
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

#region Systen Xml Libraries
using System.Xml;
using System.Xml.Serialization;
#endregion

#endregion

namespace Tomahawk.Runtime.Timeline
{
    public class ColorFilterEffectTrack : SpriteEffectTrack
    {

        /// <summary>
        /// Sent to the shader as its integer position: None is 0, Grayscale is 1 and Sepia is 2.
        /// </summary>
        public enum FilterTypes
        {
            None, Grayscale, Sepia
        };

		[XmlElementAttribute("BrightnessLevel")]
		public string brightnessLevel = "";

		[XmlElementAttribute("ContrastLevel")]
		public string contrastLevel = "";

		[XmlElementAttribute("FilterLevel")]
		public string filterLevel = "";
		
		[XmlElementAttribute("FilterType")]
		public FilterTypes filterType;

		/// <summary>
		/// Used whenever the matching curve is null. By default brightness is 0, contrast is 1 and
		/// filter level is 1.
		/// </summary>
		[XmlElementAttribute("DefaultBrightness")]
		public float defaultBrightness;

		[XmlElementAttribute("DefaultContrast")]
		public float defaultContrast = 1.0f;

		[XmlElementAttribute("DefaultFilterLevel")]
		public float defaultFilter = 1.0f;
		

		float brightness;
		float contrast;
		float filter;

		/// <summary>
		/// OnLoad replaces these with whatever LoadCurve returns, and Update treats a null result
		/// as a missing curve.
		/// </summary>
		private Curve curveBrightness = new Curve();
		private Curve curveContrast = new Curve();
		private Curve curveFilter = new Curve();
		
        #region Constructors
        public ColorFilterEffectTrack()
            :base()
        {
        }

        public ColorFilterEffectTrack(string name)
            : base(name)
        {
        }
        #endregion

        protected override string GetEffectFile()
        {
            return "Tomahawk.Content\\SpriteEffects\\ColorFilterEffect";
        }

        protected override void OnLoadEffectParameters(Effect effect)
        {
			effect.Parameters["Filter"].SetValue((int) filterType);
            effect.Parameters["Contrast"].SetValue(contrast);
            effect.Parameters["Brightness"].SetValue(brightness);
            effect.Parameters["FilterLevel"].SetValue(filter);
        }

        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
			curveBrightness = this.LoadCurve(contentManager, brightnessLevel);
			curveContrast = this.LoadCurve(contentManager, contrastLevel);
			curveFilter = this.LoadCurve(contentManager, filterLevel);
			
            return base.OnLoad(graphics, contentManager);
        }

        #region IKeyFramed implementation
        public override void SortKeys()
        {
        }
        #endregion

        #region IUpdateable implementation
        /// <summary>
        /// The fields keep the values from the most recent Update, and OnLoadEffectParameters sends
        /// those. Update must therefore run for a given time before that time's values can reach
        /// the shader.
        /// </summary>
        public override bool Update(float time)
        {
			brightness = curveBrightness != null ? curveBrightness.Evaluate(time) : defaultBrightness;
			contrast = curveContrast != null ? curveContrast.Evaluate(time) : defaultContrast;
			filter = curveFilter != null ? curveFilter.Evaluate(time) : defaultFilter;
			
			return true; // Return true to indicate that renderables will need curve evaluation or refreshing of parameters
        }
        #endregion

    }
}
