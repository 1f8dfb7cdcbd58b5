using System.Collections.Generic;
using System.Xml.Serialization;
using Tomahawk.Serialization.SerialBoost;

namespace Tomahawk.Runtime.Rendering.LightningBolts
{
    /// <summary>
    /// How a lightning bolt looks, read from an XML file. The bolt starts as one segment from its
    /// source to its destination; each Topology step splits every segment at a jittered midpoint,
    /// and a JitterAndFork step also grows a fork from that midpoint.
    /// </summary>
    public class LightningDescriptor
    {
        #region Fields
        [XmlArray("Topology")]
        [XmlArrayItem("Step")]
        public List<LightningSubdivisionOp> Topology = new List<LightningSubdivisionOp>();

        /// <summary>
        /// Largest sideways move of a midpoint, as a fraction of its segment's length.
        /// </summary>
        [XmlElement("JitterDeviation")]
        public float JitterDeviation = 0.15f;

        /// <summary>
        /// Length of a fork, as a fraction of the segment it grows from.
        /// </summary>
        [XmlElement("ForkLength")]
        public float ForkLength = 0.5f;

        /// <summary>
        /// Width of the bolt in world units: max for the main bolt, min for the forks.
        /// </summary>
        [XmlElement("Width")]
        public Range Width = new Range(0.5f, 1.0f);

        /// <summary>
        /// Channels from 0 to 255.
        /// </summary>
        [XmlElement("Color")]
        public LColor Color;

        /// <summary>
        /// New shapes per second.
        /// </summary>
        [XmlElement("AnimationFramerate")]
        public float AnimationFramerate = 15.0f;
        #endregion

        /// <summary>
        /// Reads the descriptor file "name.xml" (backslashes and any case allowed).
        /// </summary>
        public static LightningDescriptor Deserialize(string name)
        {
            return (LightningDescriptor)SerialBoost.Instance.Deserialize(typeof(LightningDescriptor), name + ".xml");
        }
    }
}
