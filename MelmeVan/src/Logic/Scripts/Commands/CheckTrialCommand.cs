/*
 * In trial mode, takes control away from the first local player, shows the buy screen, and keeps
 * the script waiting until the buy screen's callback runs. If the game is still a trial at that
 * point, the callback returns to the main menu; otherwise it hands control back to the player.
 * Outside trial mode, the command completes on its first update.
 */
using System.Xml.Serialization;

using Microsoft.Xna.Framework;

using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Runtime.Logic;

using MelmeVan.Logic.UI;
using MelmeVan.Logic.Pawns;
using Tomahawk.Runtime;

namespace MelmeVan.Logic.Scripts.Commands
{
    public class CheckTrialCommand : ScriptCommand
    {
        [XmlElement("KickOutToMainMenu")]
        public bool KickOutToMainMenu = true;
        
        /// <summary>
        /// Set to true only while the buy screen is shown in trial mode; OnUpdate returns false as
        /// long as it is set.
        /// </summary>
        bool buySceneVisible;

        private MelmeVanManager gameManager;
        private PlayerController playerController;

        public override void OnTrigger()
        {
            
            base.OnTrigger();
            if (Engine.Instance.IsTrialMode)
            {
                // Takes the first local controller, which must be a PlayerController.
                playerController = XWorld.Instance.GetLocalControllers()[0] as PlayerController;
                playerController.ControlledByPlayer = false;

                gameManager = XWorld.Instance.GetObject("MelmeVanManager") as MelmeVanManager;
                buySceneVisible = true;

                gameManager.ShowBuyScreen(BuySceneNotification, false);
            }
            else
            {
                buySceneVisible = false;
            }

        }

        /// <summary>
        /// Checks trial mode again, because it may have changed while the buy screen was open.
        /// </summary>
        private void BuySceneNotification()
        {
            if (Engine.Instance.IsTrialMode)
            {
                gameManager.ChangeGameState(MelmeVanManager.ExampleGameStates.MainMenu);
            }
            else
            {
                buySceneVisible = false;
                playerController.ControlledByPlayer = true;
            }
        }

        public override bool OnUpdate(float elapsedTime)
        {
            bool result = true;

            if (buySceneVisible)
            {
                result = false;
            }

            return result;
        }
    }
}
