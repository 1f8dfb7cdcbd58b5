/*
 * Runs the main menu: on initialize it builds the menu scene from its archetype XML, subscribes to
 * its notifications, and shows and activates it. Every scene message is passed on through the base
 * state's Notify. The scene is destroyed only when this state is destroyed.
 */
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using MelmeVan.Logic;
using MelmeVan.Logic.UI;

namespace MelmeVan.GameStates
{
    public class MainMenuGameState : GameState
    {
        private MainMenuScene mainMenuScene;

        protected override void OnInitialize()
        {
            mainMenuScene = (MainMenuScene)XWorld.Instance.CreateObject(typeof(MainMenuScene),
                "MainMenuScene", @"MelmeVan.Content\Archetypes\UI\MainMenu.xml");

            mainMenuScene.SceneNotification += new ControlNotification(mainMenuScene_SceneNotification);

            mainMenuScene.Visible = true;
            mainMenuScene.Activate();
        }



        private void mainMenuScene_SceneNotification(string message)
        {
            // These three messages hide and deactivate the menu before the message is forwarded;
            // any other message is forwarded with the menu still shown and active.
            if (message == "OPTIONS" || message == "EXIT" || message == "BUY")
            {
                mainMenuScene.Deactivate();
                mainMenuScene.Visible = false;
            }
            base.Notify(message);
        }

        protected override void OnLoad()
        {
            Engine.Instance.ResourceManager.LoadPendantResources(this.ContentManager);
        }

        protected override void OnUnload()
        {
        }

        protected override void OnDestroy()
        {
            // Relies on OnInitialize having run, since mainMenuScene is only assigned there.
            mainMenuScene.Destroy();
        }
    }
}
