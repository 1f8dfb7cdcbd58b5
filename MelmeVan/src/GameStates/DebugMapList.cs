/*
 * Game state for a debug map list: on initialize it looks up the MelmeVanManager object, creates a
 * DebugChooseMapScene and subscribes to its notifications, and on destroy it destroys that scene.
 * A "DONE" message returns to the main menu. Any other message is taken as a map name and passed
 * to LoadMap with 0.
 */
using MelmeVan.Logic;
using MelmeVan.Logic.UI;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelmeVan.GameStates
{
	public class DebugMapList : GameState
	{
		private DebugChooseMapScene scene;

		private MelmeVanManager gameManager;

		protected override void OnInitialize()
		{
            this.gameManager = XWorld.Instance.GetObject ("MelmeVanManager") as MelmeVanManager;
			this.scene = XWorld.Instance.CreateObject (true, typeof(DebugChooseMapScene), "", "") as DebugChooseMapScene;
            // The handler is attached right after creation, so every message the scene sends from
            // then on reaches the manager.
            this.scene.SceneNotification += this.scene_SceneNotification;
		}

		protected override void OnLoad()
		{
            // Resources queued as pending are loaded through this state's content manager.
            Engine.Instance.ResourceManager.LoadPendantResources(this.ContentManager);
		}

		protected override void OnUnload()
		{
		}

        protected override void OnDestroy()
        {
			this.scene.Destroy();
        }

        private void scene_SceneNotification(string message)
        {
            if (message == "DONE")
            {
                this.gameManager.ChangeGameState(MelmeVanManager.ExampleGameStates.MainMenu);
            }
            else
            {
                this.gameManager.LoadMap(message, 0);
            }
        }
	}
}
