using System.Xml.Serialization;

namespace Tomahawk.Runtime.Components
{
    /// <summary>
    /// Settings of the framerate overlay: whether it shows, and where (screen pixels).
    /// </summary>
    public struct FramerateParameters
    {
        [XmlElement("Enabled")]
        public bool enabled;
        [XmlElement("X")]
        public float X;
        [XmlElement("Y")]
        public float Y;
    }
}
