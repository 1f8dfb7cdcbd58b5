/*
 * Runs a single map as a game state. On initialize it reads a map path and an anchor from the
 * manager's GameStateParams and creates a Map object from that path. It sets the anchor before
 * calling Initialize on the map. It loads pending resources into this state's content manager on
 * load, and destroys the map when the state is destroyed.
 */
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic;
using MelmeVan.Logic.Map;

namespace MelmeVan.GameStates {
    public class PlayMapGS : GameState {

        private string mapPath = "";
        private int mapAnchor = 0;

        MelmeVanManager gameManager;
        Map map;

        protected override void OnInitialize() {
            gameManager = XWorld.Instance.GetObject("MelmeVanManager") as MelmeVanManager;
            // Index 0 must hold the map path as a string and index 1 the anchor as an int; a
            // shorter array or other types make these reads throw.
            object[] pars = gameManager.GameStateParams;
            mapPath = (string)pars[0];
            mapAnchor = (int)pars[1];
            map = (Map)XWorld.Instance.CreateObject(
                true,
                false,
                typeof(Map),
                null,
                "Map",
                mapPath
            );
            map.Anchor = mapAnchor;
            map.Initialize();
        }
        protected override void OnLoad() {
            Engine.Instance.ResourceManager.LoadPendantResources(ContentManager);
        }
        protected override void OnUnload() {
        }
        protected override void OnDestroy() {
            map.Destroy();
        }
    }
}
