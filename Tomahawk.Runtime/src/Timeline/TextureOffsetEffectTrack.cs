using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tomahawk.Runtime.Timeline
{
    /// <summary>
    /// Scrolls the texture of the sprites in its channel: the curves give the offset added to
    /// their texture coordinates.
    /// </summary>
    public class TextureOffsetEffectTrack : SpriteEffectTrack
    {
        [XmlElement("OffsetX")]
        public string offsetX = "";
        [XmlElement("OffsetY")]
        public string offsetY = "";

        private Curve curveX;
        private Curve curveY;
        private Vector2 offset;

        protected override string GetEffectFile()
        {
            return @"Tomahawk.Content\SpriteEffects\TextureOffsetEffect";
        }

        protected override void OnLoadEffectParameters(Effect effect)
        {
            effect.Parameters["TextureOffset"].SetValue(offset);
        }

        protected override bool OnLoad(GraphicsDevice graphics, ContentManager contentManager)
        {
            curveX = LoadCurve(contentManager, offsetX);
            curveY = LoadCurve(contentManager, offsetY);
            return base.OnLoad(graphics, contentManager);
        }

        public override void SortKeys()
        {
        }

        public override bool Update(float time)
        {
            // A missing curve leaves that axis at zero.
            offset.X = curveX == null ? 0.0f : curveX.Evaluate(time);
            offset.Y = curveY == null ? 0.0f : curveY.Evaluate(time);
            return true;
        }
    }
}
