/*
 * In-game pause menu. Each button plays a sound and then notifies the owner with "RESUME",
 * "OPTIONS", "EDIT" or "EXIT". The buy button instead hides and deactivates the menu and opens the
 * buy screen, with a callback that restores it. SetMode stacks the visible buttons vertically and
 * links their focus up and down with wrap-around. OnUpdate treats B, Start or Escape as resume
 * unless the options scene is active or was just deactivated.
 */
using System;
using System.Collections.Generic;

using Tomahawk.Runtime;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Player;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using MelmeVan.Logic.Audio;

namespace MelmeVan.Logic.UI
{
    public class PauseMenu : XUIScene
    {
        public enum Modes
        {
            Game,
        }
        
        private XUIButton btResume;
        private XUIButton btOptions;
        private XUIButton btMenu;
        private XUIButton btBuy;
        private XUIButton btEdit;
        
        private XUIImage imIngles;
        private XUIImage imCastellano;

        /// <summary>
        /// The first visible button sits at Y 270, and each following one sits 40 lower.
        /// </summary>
        private int optionsPos = 270;
        private int optionsSeparation = 40;

        private List<XUIButton> btList;

        private MelmeVanManager gameManager;
        private AudioManager audioManager;

        private Modes lastMode;
        private bool lastDebug;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            base.PausableObject = false;
            gameManager = (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager");
            audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");

            btResume = (XUIButton)GetControlByName("btResume");
            btOptions = (XUIButton)GetControlByName("btOptions");
            btMenu = (XUIButton)GetControlByName("btMenu");
            btBuy = (XUIButton)GetControlByName("btBuy");
            btEdit = (XUIButton)GetControlByName("btEdit");
            imIngles = (XUIImage)GetControlByName("imIngles");
            imCastellano = (XUIImage)GetControlByName("imCastellano");

            btResume.ButtonPressed += this.btResume_ButtonPressed;
            btResume.HasLostFocus += this.bt_ButtonHasLostFocus;
            btOptions.ButtonPressed += this.btOptions_ButtonPressed;
            btOptions.HasLostFocus += this.bt_ButtonHasLostFocus;
            btMenu.ButtonPressed += this.btMenu_ButtonPressed;
            btMenu.HasLostFocus += this.bt_ButtonHasLostFocus;
            btBuy.ButtonPressed += this.btBuy_ButtonPressed;
            btBuy.HasLostFocus += this.bt_ButtonHasLostFocus;
            btEdit.ButtonPressed += this.btEdit_ButtonPressed;
            btEdit.HasLostFocus += this.bt_ButtonHasLostFocus;
            
            // This order, not the subscription order above, sets the vertical stacking and focus
            // cycle: Resume, Options, Edit, Buy, Menu.
            btList = new List<XUIButton>();
            btList.Add(btResume);
            btList.Add(btOptions);
            btList.Add(btEdit);
            btList.Add(btBuy);
            btList.Add(btMenu);

            // The language images stay hidden until OnActivate picks one.
            imIngles.Visible = false;
            imCastellano.Visible = false;
        
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            this.initializeKeypadInput();
            audioManager.PlaySound(SoundDefinition.Pause);

            // The language enum's name is compared, so any language other than "Es" shows the
            // English image.
            string lang = Engine.Instance.LocalizationManager.CurrentLanguage.ToString();
            if (lang == "Es")
            {
                imCastellano.Visible = true;
                imIngles.Visible = false;
            }
            else
            {
                imCastellano.Visible = false;
                imIngles.Visible = true;
            }
        }
        
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
        }

        private void btMenu_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("EXIT");
        }

        private void btOptions_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("OPTIONS");
        }

        private void btResume_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuBack);
            Notify("RESUME");
        }

        private void btEdit_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuBack);
            Notify("EDIT");
        }

        private void bt_ButtonHasLostFocus(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuSwitch);
        }

        private void btBuy_ButtonPressed(XUIControl sourceControl)
        {
            // The menu hides itself and stops taking input while the buy screen is up;
            // backFromBuyScene reverses both steps.
            this.Deactivate();
            this.Visible = false;
            this.gameManager.ShowBuyScreen(backFromBuyScene, false);
        }

        private void backFromBuyScene()
        {
            this.Visible = true;
            this.Activate();
            // This relies on lastMode and lastDebug having been stored by an earlier SetMode call.
            this.SetMode(this.lastMode, lastDebug);   // To recalculate btns visibility
        }

        public void SetMode(Modes mode, bool Debug)
        {
            this.lastMode = mode;
            this.lastDebug = Debug;

            // Buy is shown only in trial mode, and Edit is always hidden here. The mode and Debug
            // arguments are only stored, for backFromBuyScene.
            btBuy.Visible = Engine.Instance.IsTrialMode;
            btEdit.Visible = false;

            // i counts visible buttons only, so hidden ones leave no gap. Example: with Buy and
            // Edit hidden, Resume, Options and Menu land at Y 270, 310 and 350.
            int i = 0;
            List<XUIPlaceableControl> btListPlaceable = new List<XUIPlaceableControl>();
            // Buttons
            foreach (XUIButton button in btList)
            {
                if (button.Visible)
                {
                    btListPlaceable.Add(button);
                    // Only Y changes; left, width and height are kept.
                    button.SetPosition(button.Position.Left, optionsPos + (optionsSeparation * i), button.Position.Width, button.Position.Height);
                    i++;
                }
            }

            {
                // Focus wraps at both ends. With three buttons, k = 0 gets up = 2 and down = 1,
                // and k = 2 gets up = 1 and down = 0. A single button points to itself both ways.
                for(int k=0; k<btListPlaceable.Count; k++)
                {
                    int up = k - 1;
                    if (up < 0)
                        up = btListPlaceable.Count - 1;
                    int down = k + 1;
                    if (down >= btListPlaceable.Count)
                        down = 0;

                    btListPlaceable[k].FocusReferences.Up = btListPlaceable[up].UIName;
                    btListPlaceable[k].FocusReferences.Down = btListPlaceable[down].UIName;
                }

                // With no visible button, nothing receives focus.
                if (btListPlaceable.Count > 0)
                    btListPlaceable[0].Focus(false);
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            // Back input is ignored while the menu is inactive or the options scene is open.
            if (!this.Active || gameManager.OptionsSceneActive)
                return;

            InputManager inputManager = Engine.Instance.InputManager;
            PlayerManager.Player player = Engine.Instance.PlayerManager.DefaultPlayer;

            bool backButtonPressed =
                inputManager.TestButtonPressed(player.GamepadIndex, InputManager.THGamePadButtons.B) ||
                inputManager.TestButtonPressed(player.GamepadIndex, InputManager.THGamePadButtons.Start) ||
                inputManager.TestKeyboardPressed(Keys.Escape);

            // A back press is also ignored while the manager reports options as recently
            // deactivated.
            if (backButtonPressed)
                if(!gameManager.OptionsRecentlyDeactivated) Notify("RESUME");
        }
    }
}
