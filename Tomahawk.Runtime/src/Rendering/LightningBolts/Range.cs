using System;
using System.Xml.Serialization;

namespace Tomahawk.Runtime.Rendering.LightningBolts
{
    /// <summary>
    /// Specifies an interpolated range in between a minimum and a maximum value.
    /// </summary>
    public struct Range
    {
        #region Fields
        /// <summary>
        /// Serialized as the XML attributes "min" and "max".
        /// </summary>
        [XmlAttribute("min")]
        public float Min;
        [XmlAttribute("max")]
        public float Max;
        #endregion

        /// <summary>
        /// Both values are stored as given, with no ordering enforced between them.
        /// </summary>
        public Range(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
