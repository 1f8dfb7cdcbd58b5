using System;

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// Names the XML archetype a logic class is read from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class XMLArchetypeAttribute : Attribute
    {
        private string archetype;

        public XMLArchetypeAttribute(string archetype)
        {
            this.archetype = archetype;
        }
    }
}
