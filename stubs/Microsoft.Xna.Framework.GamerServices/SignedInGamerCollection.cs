// Stand-in for Microsoft.Xna.Framework.GamerServices.SignedInGamerCollection (XNA 3.1). MonoGame
// has no GamerServices; the engine indexes this by PlayerIndex and enumerates it. It is always
// empty in this port, since no profile can sign in.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The profiles signed in on this machine, in sign-in order.
    /// </summary>
    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        #region Constructors

        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The profile signed in on the given controller, or null when none is.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }

        #endregion
    }
}
