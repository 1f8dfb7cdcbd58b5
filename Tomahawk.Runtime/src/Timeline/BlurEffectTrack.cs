/*
 * Animates a blur sprite effect over time from three curves. OnLoad reads the curves by name and
 * the back-buffer size, Update evaluates them at the given time, and OnLoadEffectParameters pushes
 * the results into the effect's BlurScale, GrayLevel and SepiaLevel parameters. Without OnLoad,
 * the constructed curves and the 1280x720 size are used.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Timeline
{
    public class BlurEffectTrack : SpriteEffectTrack
    {
        [XmlElement("BlurScale")]
        public string blurScale = "";
        [XmlElement("GrayLevel")]
        public string grayLevel = "";
        [XmlElement("SepiaLevel")]
        public string sepiaLevel = "";

        /// <summary>
        /// Fallback size used to scale blur until OnLoad reads the real back buffer.
        /// </summary>
        private int width = 1280;
        private int height = 720;

        private Curve curveBlur = new Curve();
        private Curve curveGray = new Curve();
        private Curve curveSepia = new Curve();

        private float blur;
        private float gray;
        private float sepia;

        public BlurEffectTrack()
            : base()
        {
        }

        public BlurEffectTrack(string name)
            : base(name)
        {
        }

        protected override string GetEffectFile()
        {
            return @"Tomahawk.Content\SpriteEffects\BlurEffect";
        }

        protected override void OnLoadEffectParameters(Effect effect)
        {
            effect.Parameters["BlurScale"].SetValue(blur);
            effect.Parameters["GrayLevel"].SetValue(gray);
            effect.Parameters["SepiaLevel"].SetValue(sepia);
            
        }

        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            width = graphics.PresentationParameters.BackBufferWidth;
            height = graphics.PresentationParameters.BackBufferHeight;

            // Update treats any curve that comes back null as zero.
            curveBlur = LoadCurve(contentManager, blurScale);
            curveGray = LoadCurve(contentManager, grayLevel);
            curveSepia = LoadCurve(contentManager, sepiaLevel);

            return base.OnLoad(graphics, contentManager);
        }

        public override void SortKeys()
        {
        }

        public override bool Update(float time)
        {
            // Blur is divided by the shorter back-buffer side, so at 1280x720 a curve value of 36
            // gives 36 / 720 = 0.05.
            blur = curveBlur == null ? 0.0f : curveBlur.Evaluate(time) / (float)Math.Min(width, height);
            gray = curveGray == null ? 0.0f : curveGray.Evaluate(time);
            sepia = curveSepia == null ? 0.0f : curveSepia.Evaluate(time);

            return true;
        }
    }
}
