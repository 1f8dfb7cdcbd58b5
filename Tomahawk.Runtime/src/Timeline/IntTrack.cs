/*
 * Timeline track that evaluates one curve, loaded from the asset name in Value, and writes the
 * result, rounded to an int, through SetPropertyValue.
 */
#region Using directives

#region System
using System;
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
	public class IntTrack : BaseTrack
	{

		[XmlElementAttribute("Value")]
		public string value = "";

		private Curve curveValue;

		#region Constructors
		public IntTrack()
			:base()
		{
		}

		public IntTrack(string name)
			: base(name)
		{
		}
		#endregion
		
		protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
		{
			curveValue = this.LoadCurve(contentManager, value);
			
			return base.OnLoad(graphics, contentManager);
		}

		#region IKeyFramed implementation
		public override void SortKeys()
		{
		}
		#endregion

		#region IUpdateable implementation
		public override bool Update(float time)
		{
			// Without a curve, the property is left unchanged and false is returned.
			if (curveValue == null)
			{
				return false;
			}
			
			// Math.Round rounds halves to the nearest even number, so 2.5 gives 2 and 3.5 gives 4.
			int roundedVale = (int) Math.Round(curveValue.Evaluate(time));

			return SetPropertyValue(roundedVale);
		}
		#endregion

	}
}
