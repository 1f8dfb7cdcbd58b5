using System.Xml.Serialization;

namespace Tomahawk.Runtime.Components
{
    /// <summary>
    /// Settings of the free camera: whether it is registered.
    /// </summary>
    public struct FreeCamParameters
    {
        [XmlElement("Enabled")]
        public bool enabled;
    }
}
