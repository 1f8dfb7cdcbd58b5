namespace Tomahawk.Runtime.Logic
{
    /// <summary>
    /// A controller driven by game logic rather than a player.
    /// </summary>
    public abstract class XAIController : XController
    {
    }
}
