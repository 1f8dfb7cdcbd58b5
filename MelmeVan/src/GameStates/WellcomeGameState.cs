/*
 * Runs a two-step opening screen. A welcome scene is shown first, and a save-warning scene is
 * built hidden and inactive. When the welcome scene notifies, it is hidden and the save-warning
 * scene takes its place. When that scene notifies, it is hidden too and the state reports "DONE".
 * Both scenes live as long as the state and are destroyed with it.
 */
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using MelmeVan.Logic;
using MelmeVan.Logic.UI;

namespace MelmeVan.GameStates
{
    public class WellcomeGameState : GameState
    {
        WellcomeScene wellcomeScene;
        SaveWarnScene saveScene;

        MelmeVanManager gameManager;


        #region GameState

        protected override void OnInitialize()
        {
            wellcomeScene = XWorld.Instance.CreateObject(typeof(WellcomeScene), "WellcomeScene", "MelmeVan.Content\\Archetypes\\UI\\Wellcome.xml") as WellcomeScene;
            wellcomeScene.SceneNotification += new ControlNotification(wellcomeScene_SceneNotification);

            saveScene = XWorld.Instance.CreateObject(typeof(SaveWarnScene), "SaveWarnScene", "MelmeVan.Content\\Archetypes\\UI\\SaveWarn.xml") as SaveWarnScene;
            saveScene.SceneNotification += new ControlNotification(saveScene_SceneNotification);
            saveScene.Visible = false;
            // The save warning starts hidden and deactivated, so only the welcome scene is live
            // until it hands over.
            saveScene.Deactivate();

            gameManager = XWorld.Instance.GetObject("MelmeVanManager") as MelmeVanManager;
        }

        void saveScene_SceneNotification(string message)
        {
            saveScene.Deactivate();
            saveScene.Visible = false;

            base.Notify("DONE");
        }
       
        /// <summary>
        /// Any message advances, because the text is not inspected. The welcome scene is hidden and
        /// deactivated before the warning is shown, so only one of the two scenes is active at a
        /// time.
        /// </summary>
        void wellcomeScene_SceneNotification(string message)
        {
            wellcomeScene.Visible = false;
            wellcomeScene.Deactivate();

            saveScene.Visible = true;
            saveScene.Activate();
        }
       

        protected override void OnLoad()
        {
            Engine.Instance.ResourceManager.LoadPendantResources(ContentManager);
        }

        protected override void OnUnload()
        {
     
        }

        protected override void OnDestroy()
        {
            wellcomeScene.Destroy();
            saveScene.Destroy();
        }

        #endregion
    }
}
