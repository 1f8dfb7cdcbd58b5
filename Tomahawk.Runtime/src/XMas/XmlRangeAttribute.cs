using System;

namespace XMas
{
    /// <summary>
    /// Marks the range of values a setting read from XML is meant to take.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class XmlRangeAttribute : Attribute
    {
        private float min;
        private float max;

        public XmlRangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
