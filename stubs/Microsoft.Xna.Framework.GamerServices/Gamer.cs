// Stand-in for Microsoft.Xna.Framework.GamerServices.Gamer (XNA 3.1). MonoGame has no
// GamerServices, so this port gives the few members the engine calls. No gamer profile ever
// signs in here: SignedInGamers is always empty, so the game takes its guest path.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A player known to the gamer services: a signed-in profile or a gamer in a network session.
    /// </summary>
    public abstract class Gamer
    {
        #region Fields

        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        private readonly string gamertag;

        #endregion

        #region Properties

        /// <summary>
        /// The profiles signed in on this machine. Always empty: nobody can sign in here.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        /// <summary>
        /// The name the gamer is shown by.
        /// </summary>
        public string Gamertag
        {
            get { return this.gamertag; }
        }

        #endregion

        #region Constructors

        internal Gamer(string gamertag)
        {
            this.gamertag = gamertag;
        }

        #endregion
    }
}
