/*
 * Welcome scene that waits for a player to press something. A keyboard press signs in a single
 * player without a profile and notifies "PCMODE". A gamepad press stores that pad, and each active
 * frame then tries to sign in a profile on it, showing the sign-in guide when needed, until it can
 * notify "LOGGED". Menu music starts in OnPreBeginPlay.
 */
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace MelmeVan.Logic.UI
{
	public class WellcomeScene : XUIScene 
	{		
        private MelmeVanManager gameManager;
        private AudioManager audioManager;
        private bool watingForPlayerToBeLogged;
        private PlayerIndex padToSignIn;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            gameManager = (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager");
            audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Each activation starts back in detection, with no sign-in pending.
            watingForPlayerToBeLogged = false;
        }

        public void StartPlayerDetection()
        {
            Engine.Instance.InputManager.PlayerDetected -= this.InputManager_PlayerDetected;
            Engine.Instance.InputManager.PlayerDetected += this.InputManager_PlayerDetected;
            Engine.Instance.InputManager.StartPlayerDetectionMode();
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            audioManager.PlayScore(MelmeVanManager.MusicScores.Menu);
        }

        private void InputManager_PlayerDetected(PlayerIndex padIndex, bool isKeyboardActivated)
        {
            // Detection mode is ended before the input is handled.
            Engine.Instance.InputManager.EndPlayerDetectionMode();

            if (isKeyboardActivated)
            {
                Engine.Instance.PlayerManager.SimpleSingInSinglePlayerWithNoProfile();
                Notify("PCMODE");
            }
            else
            {
                // Use a dedicated player profile:
                this.watingForPlayerToBeLogged = true;
                // From here on, OnUpdate tries the sign-in on this pad instead of restarting
                // detection.
                this.padToSignIn = padIndex;
            }
        }
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // While inactive, neither the sign-in attempt nor the detection restart runs.
            if (!this.Active)
                return;

            if (this.watingForPlayerToBeLogged)
            {
                bool done = Engine.Instance.PlayerManager.TrySignInProfilePlayer(this.padToSignIn);
                if (!done)
                {
                    // XNA's Guide throws if asked to show while it is already visible, so the
                    // check comes first; the call asks for one sign-in pane without requiring
                    // online profiles.
                    if (!Guide.IsVisible)
                        Guide.ShowSignIn(1, false);
                }
                else
                {
                    // Clearing the flag means the next active frame restarts player detection.
                    this.watingForPlayerToBeLogged = false;
                    this.Notify("LOGGED");
                }
            }
            else
            {
                // This runs on every active frame while no sign-in is pending; the handler is
                // removed before it is added, so it stays subscribed once.
                StartPlayerDetection();
            }
        }
    }
}
