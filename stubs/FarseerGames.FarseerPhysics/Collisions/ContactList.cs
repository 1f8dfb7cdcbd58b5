// Small replacement for FarseerGames.FarseerPhysics.Collisions.ContactList (Farseer Physics 2.x,
// which no package registry serves). Two axis-aligned boxes touch along one axis, so the
// contact of a pair is held as one normal and one penetration depth.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// The contact between two overlapping geoms, handed to their OnCollision handlers.
    /// </summary>
    public class ContactList
    {
        #region Fields

        private readonly Vector2 normal;
        private readonly float depth;

        #endregion

        #region Properties

        /// <summary>
        /// The unit axis along which the second geom leaves the first.
        /// </summary>
        internal Vector2 Normal
        {
            get { return this.normal; }
        }

        /// <summary>
        /// How far the geoms overlap along the normal.
        /// </summary>
        internal float Depth
        {
            get { return this.depth; }
        }

        #endregion

        #region Constructors

        internal ContactList(Vector2 normal, float depth)
        {
            this.normal = normal;
            this.depth = depth;
        }

        #endregion
    }
}
