using System.Xml.Serialization;

namespace Tomahawk.Runtime.Logic.UI
{
    /// <summary>
    /// Place and size of a control in virtual-canvas units. Depth runs from 0 (front) to 1 (back).
    /// </summary>
    public struct PositioningInfo
    {
        [XmlAttribute("left")]
        public float Left;

        [XmlAttribute("top")]
        public float Top;

        [XmlAttribute("width")]
        public float Width;

        [XmlAttribute("height")]
        public float Height;

        [XmlAttribute("depth")]
        public float Depth;
    }
}
