/*
 * Pairs two physics actors in a collision; Clone makes a shallow copy sharing the same actor
 * references.
 */
namespace Tomahawk.Runtime.Physics.Interfaces
{
    public sealed class Collision : System.ICloneable
    {
        #region Public Methods

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #region Public Fields

        public IPhysicsActor actor0;
        public IPhysicsActor actor1;

        #endregion
    }
}
