// Stand-in for Microsoft.Xna.Framework.GamerServices.GamerServicesComponent (XNA 3.1). MonoGame
// has no GamerServices; the engine adds this component to the game. There is no sign-in or
// billing service to pump here, so the plain GameComponent update is all it needs.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The game component that keeps the gamer services running.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        #region Constructors

        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        #endregion
    }
}
