using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Microsoft.Xna.Framework.Media;

namespace MelmeVan.GameStates
{
    /// <summary>
    /// Debug game state class will be used to debug and test the game stuff.
    /// </summary>
    public class DebugScriptGS : GameState
    {
        protected override void OnLoad()
        {
            // Loads resources queued for loading into this state's content manager; the other
            // hooks do nothing.
            Engine.Instance.ResourceManager.LoadPendantResources(ContentManager);
        }

        protected override void OnInitialize()
        {

        }

        protected override void OnUnload()
        {

        }

        protected override void OnDestroy()
        {

        }
    }
}
