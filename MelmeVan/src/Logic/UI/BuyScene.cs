using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Player;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using MelmeVan.GameStates;
using System.Xml.Serialization;

namespace MelmeVan.Logic.UI
{
    /// <summary>
    /// Buy scene class. This scene is used to shows the buy option when needed (end of chapter or locked content)
    /// </summary>
    public class BuyScene : XUIScene
    {
        #region Variables
        /// <summary>
        /// Game manager link
        /// </summary>
        MelmeVanManager gameManager;

        /// <summary>
        /// Exit image link
        /// </summary>
        XUIImage imgExit;

        /// <summary>
        /// Chosen at runtime by whoever opens the scene, so it is kept out of the serialized scene
        /// data.
        /// </summary>
        [XmlIgnore]
        public bool ShowExit;
        #endregion

        protected override void OnInitialize()
        {

            base.OnInitialize();

            gameManager = XWorld.Instance.GetObject("MelmeVanManager") as MelmeVanManager;

            imgExit = GetControlByName("imgExit") as XUIImage;

            // Subscribed on every initialize and never removed, so the engine keeps this scene
            // alive through the handler.
            Engine.Instance.OnTrialUnlock += new Engine.EngineNotification((Instance_OnTrialUnlock));
        }

        void Instance_OnTrialUnlock()
        {
            // An unlock closes the scene just as backing out would.
            Notify("CONTINUE");
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Applied on each activation, so ShowExit must be set before the scene is activated.
            imgExit.Visible = ShowExit;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            processInput();
        }

        /// <summary>
        /// Buttons are checked independently, so one frame can raise more than one notification.
        /// </summary>
        private void processInput()
        {
            InputManager im = Engine.Instance.InputManager;
            PlayerManager.Player p = Engine.Instance.PlayerManager.DefaultPlayer;

            if (im.TestButtonPressed(p.GamepadIndex, InputManager.THGamePadButtons.B) || im.TestKeyboardPressed(Keys.Escape))
            {
                Notify("CONTINUE");
            }

            if (im.TestButtonPressed(p.GamepadIndex, InputManager.THGamePadButtons.X) || im.TestKeyboardPressed(Keys.X))
            {
                // A player with no gamer profile (the keyboard guest) gets the popup too, as one
                // not signed in to Live does.
                {
                    if (p.Gamer != null && p.Gamer.IsSignedInToLive)
                    {

                        // The marketplace opens only for a Live-signed-in gamer; otherwise an
                        // error popup is shown instead.
                        Guide.ShowMarketplace(p.GamepadIndex);

                    }
                    else
                    {
                        gameManager.ShowPopUp("##POPUP_ERROR@common", "##POPUP_NOLIVE@common");
                    }
                }
            }

            // The exit button only works when the exit image is shown, keeping input and visuals
            // in step.
            if (ShowExit)
            {
                if(im.TestButtonPressed(p.GamepadIndex, InputManager.THGamePadButtons.A) || im.TestKeyboardPressed(Keys.A))
                {
                    Notify("EXIT");
                }
            }

        }
    }
}
