/*
 * A pausable dialog scene that shows a speaker name, a line of text and at most one character
 * speech bubble. The caller sets text, name and bubble through the write-only properties before
 * activation, because activation writes them into the labels and images found by name during
 * initialization. While the scene is active, each update checks the first local player's A or B
 * buttons and the keyboard's Space or Enter keys, and IsEnded reports the result so the caller can
 * close the dialog.
 */
namespace MelmeVan.Logic.UI
{
    using MelmeVan.Logic.Pawns;
    using MelmeVan.Logic.Sprite;
    using Microsoft.Xna.Framework;
    using System;
    using Tomahawk.Runtime;
    using Tomahawk.Runtime.Logic;
    using Tomahawk.Runtime.Logic.UI;
    using Tomahawk.Runtime.Rendering;

    public class DialogPanelScene : XUIScene
    {
        public enum CharacterBubles
        {
            /// <summary>
            /// None, like any value without a case in presentScene, leaves every bubble hidden.
            /// </summary>
            None,
            Sara,
            Atram,
            Pater,
            Movil
        }

        private XUILabel lbText;
        private XUILabel lbName;

        private XUIImage imBubbleAtram;
        private XUIImage imBubbleSara;
        private XUIImage imBubblePater;
        private XUIImage imBubbleMovil;

        private PlayerController pController;
        private Boolean end;

        //We need to access to gameManager
        private MelmeVanManager gameManager;

        private String dialogText;
        private String dialogName;

        private CharacterBubles charBubble;

        /// <summary>
        /// These setters only store values; a change made after activation is not shown until the
        /// scene is activated again.
        /// </summary>
        public String DialogText { set { dialogText = value; } }
        public String CharacterName { set { dialogName = value; } }
        public CharacterBubles CharBubble { set { charBubble = value; } }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.PausableObject = true;
            // These lookups are direct casts, so a missing control with that name or one of the
            // wrong type fails here.
            this.gameManager = (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager");
            lbText = (XUILabel)GetControlByName("lbText");
            lbName = (XUILabel)GetControlByName("lbName");

            imBubbleAtram = (XUIImage)GetControlByName("imBubbleAtram");
            imBubbleSara = (XUIImage)GetControlByName("imBubbleSara");
            imBubblePater = (XUIImage)GetControlByName("imBubblePater");
            imBubbleMovil = (XUIImage)GetControlByName("imBubbleMovil");

        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // The controller is fetched after the scene is presented, so pController is null until
            // the first activation and OnUpdate skips input until then.
            this.initializeKeypadInput();
            presentScene();
            pController = XWorld.Instance.GetLocalControllers()[0] as MelmeVan.Logic.Pawns.PlayerController;
        }

        private void presentScene()
        {
            lbName.TextComponent.SetText(dialogName);
            lbText.TextComponent.SetText(dialogText);
            // Every bubble is hidden first, so reusing the scene never leaves a bubble from the
            // previous speaker on screen.
            imBubbleAtram.Visible = false;
            imBubbleSara.Visible = false;
            imBubblePater.Visible = false;
            imBubbleMovil.Visible = false;

            switch (charBubble)
            {
                case CharacterBubles.Movil:
                    imBubbleMovil.Visible = true;
                    break;
                case CharacterBubles.Atram:
                    imBubbleAtram.Visible = true;
                    break;
                case CharacterBubles.Pater:
                    imBubblePater.Visible = true;
                    break;
                case CharacterBubles.Sara:
                    imBubbleSara.Visible = true;
                    break;
            }
        }


        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            if (Active)
            {
                // While the pause scene is up, or pause was recently turned off, input is skipped
                // and end keeps its last value.
                if (this.gameManager.PauseSceneActive || this.gameManager.PauseRecentlyDeactivated)
                    return;

                if (this.pController != null)
                {
                    // end is reassigned on each active update, so it is true only on updates where
                    // one of the four inputs tests as pressed.
                    end = Engine.Instance.InputManager.TestButtonPressed(this.pController.AssociatedPlayer.GamepadIndex,
                        Tomahawk.Runtime.Input.InputManager.THGamePadButtons.A) ||
                        Engine.Instance.InputManager.TestButtonPressed(this.pController.AssociatedPlayer.GamepadIndex,
                        Tomahawk.Runtime.Input.InputManager.THGamePadButtons.B) ||
                        Engine.Instance.InputManager.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Space) ||
                        Engine.Instance.InputManager.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Enter);
                }
            }
        }

        /// <summary>
        /// Polled by the caller; it is not reset on activation, so it holds whatever the last
        /// checked update left.
        /// </summary>
        public Boolean IsEnded { get { return end; } }
    }
}
