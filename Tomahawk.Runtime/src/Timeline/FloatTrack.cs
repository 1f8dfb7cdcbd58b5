using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Timeline
{
	/// <summary>
	/// A track for controlling a single float property on the parent object.
	/// </summary>
	public class FloatTrack : BaseTrack
	{
        /// <summary>
        /// Curve reference that OnLoad passes to LoadCurve.
        /// </summary>
        [XmlElement("Value")]
        public string value = "";

        private Curve curveValue;

        #region Constructors

        public FloatTrack()
        {
        }

        public FloatTrack(string name) : base(name)
		{
		}

        #endregion

        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            // The curve is loaded before base.OnLoad runs.
            curveValue = LoadCurve(contentManager, value);
            return base.OnLoad(graphics, contentManager);
        }

        /// <summary>
        /// This track holds no keys of its own, because all values come from curveValue.
        /// </summary>
        public override void SortKeys()
        {
            // do nothing here
        }

        /// <summary>
        /// Called when time is updated
        /// </summary>
        /// <param name="time">New time</param>
        public override bool Update(float time)
        {
            // Before load, or when LoadCurve gave null, the property is left untouched and false
            // is returned.
            if (curveValue == null)
            {
                return false;
            }

            float newValue = curveValue.Evaluate(time);

            return SetPropertyValue(newValue);
        }        
	}
}
