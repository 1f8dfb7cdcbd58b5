// Stand-in for Microsoft.Xna.Framework.GamerServices.SignedInGamer (XNA 3.1). MonoGame has no
// GamerServices; the engine's PlayerManager reads these members. Nobody signs in in this port,
// so no instance is ever handed out (Gamer.SignedInGamers stays empty).
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A profile signed in on a controller.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        #region Fields

        private readonly PlayerIndex playerIndex;
        private readonly bool isSignedInToLive;
        private readonly GamerPrivileges privileges;

        #endregion

        #region Properties

        /// <summary>
        /// The controller the profile is signed in on.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return this.playerIndex; }
        }

        /// <summary>
        /// True when the profile is signed in to the online service, not only locally.
        /// </summary>
        public bool IsSignedInToLive
        {
            get { return this.isSignedInToLive; }
        }

        /// <summary>
        /// What the profile is allowed to do.
        /// </summary>
        public GamerPrivileges Privileges
        {
            get { return this.privileges; }
        }

        #endregion

        #region Constructors

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex, bool isSignedInToLive, GamerPrivileges privileges)
            : base(gamertag)
        {
            this.playerIndex = playerIndex;
            this.isSignedInToLive = isSignedInToLive;
            this.privileges = privileges;
        }

        #endregion
    }
}
