/*
 * A game state that loads pending resources into its own content manager on load, then creates the
 * world object named "Map" from a test map archetype XML on initialize.
 */
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Map;

namespace MelmeVan.GameStates
{
    public class DebugMapGS : GameState
    {
        protected override void OnLoad()
        {
            Engine.Instance.ResourceManager.LoadPendantResources(this.ContentManager);
        }
        protected override void OnInitialize()
        {
            Map map = (Map)XWorld.Instance.CreateObject(true,typeof(Map), "Map", @"melmevan.content\archetypes\debug\map\testmap.xml");
        }

        protected override void OnUnload()
        {
        }

        protected override void OnDestroy()
        {
        }
    }
}
