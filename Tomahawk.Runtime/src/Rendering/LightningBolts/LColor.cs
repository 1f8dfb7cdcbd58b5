using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Color = Microsoft.Xna.Framework.Color;

namespace Tomahawk.Runtime.Rendering.LightningBolts
{
    /// <summary>
    /// Defines an xml serializable color structure
    /// </summary>
    public struct LColor
    {
        #region Fields

        [XmlAttribute("r")]
        public float R;
        [XmlAttribute("g")]
        public float G;
        [XmlAttribute("b")]
        public float B;
        [XmlAttribute("a")]
        public float A;

        #endregion

        public LColor(Color color)
        {
            // Each Color channel is a byte, and it is copied without scaling. So white becomes
            // (255, 255, 255, 255) in ToVector4, not (1, 1, 1, 1).
            R = color.R;
            G = color.G;
            B = color.B;
            A = color.A;
        }

        /// <summary>
        /// Converts the serialized LColor into a Vector4
        /// </summary>
        /// <returns>Vector 4 containing RGBA values</returns>
        public Vector4 ToVector4()
        {
            return new Vector4(R, G, B, A);
        }
    }
}
