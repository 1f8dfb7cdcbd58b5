/*
 * Describes a contact between a trigger actor and another actor, tagged with its phase; Clone
 * makes a shallow copy sharing both references.
 */
namespace Tomahawk.Runtime.Physics.Interfaces
{
    public sealed class Contact : System.ICloneable
    {
        #region Enumeration
        public enum ContactType { Enter, Stay, Exit }
        #endregion

        #region Public Methods

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #region Public Fields

        public ContactType type;
        public IPhysicsActor trigger;
        public IPhysicsActor actor;

        #endregion
    }
}
