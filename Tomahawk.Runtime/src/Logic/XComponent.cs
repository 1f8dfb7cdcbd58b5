using System.Xml.Serialization;

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// Base for components that an XActor can own; the owner is set only through SetOwner from
    /// inside the assembly.
    /// </summary>
    public abstract class XComponent : XObject
    {
        /// <summary>
        /// Gets the owner of the component. This value can be null.
        /// </summary>
        public XActor Owner { get { return owner; } }

        XActor owner;

        /// <summary>
        /// Replaces any previous owner without notifying it; passing null detaches the component.
        /// </summary>
        internal void SetOwner(XActor ownerActor)
        {
            owner = ownerActor;
        }
    }
}
