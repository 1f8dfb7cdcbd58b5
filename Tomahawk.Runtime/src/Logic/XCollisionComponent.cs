using Tomahawk.Runtime.Physics.Interfaces;

namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// Base for components that the PhysicsManager links to a physics actor; the manager tells
    /// them of the collisions and trigger contacts of each step.
    /// </summary>
    public abstract class XCollisionComponent : XComponent
    {
        /// <summary>
        /// Called for both sides of a collision, each with the other as argument.
        /// </summary>
        public abstract void NotifyCollision(XCollisionComponent other);

        /// <summary>
        /// Called on the trigger side only, with the actor entering, staying in or leaving it.
        /// </summary>
        public abstract void NotifyContact(XCollisionComponent other, Contact.ContactType type);
    }
}
