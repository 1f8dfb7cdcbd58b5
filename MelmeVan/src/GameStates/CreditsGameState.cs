/*
 * Runs the credits screen as a game state. Initialization builds the credits scene from its XML
 * archetype, subscribes to the scene's notifications and activates it. Any notification the scene
 * raises becomes a "DONE" notification of this state. Destroying the state destroys the scene.
 */
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using MelmeVan.Logic.Credits;
using MelmeVan.Logic.UI;

namespace MelmeVan.GameStates
{
    public class CreditsGameState : GameState
    {
        CreditsScene scene;

        #region GameState


        protected override void OnLoad()
        {
            Engine.Instance.ResourceManager.LoadPendantResources(ContentManager);
        }

        protected override void OnUnload()
        {
     
        }

        protected override void OnInitialize()
        {
            scene = XWorld.Instance.CreateObject(true, typeof(CreditsScene), "CreditsScene", "MelmeVan.Content\\Credits\\CreditsScene.xml") as CreditsScene;
            scene.SceneNotification += new ControlNotification(scene_SceneNotification);

            scene.Activate();
        }

        /// <summary>
        /// The message text is not inspected, so every scene notification ends the state.
        /// </summary>
        void scene_SceneNotification(string message)
        {
            //Pass it foward to the Game state
            base.Notify("DONE");
        }

        protected override void OnDestroy()
        {
            scene.Destroy();
        }

        #endregion
    }
}
