/*
 * Runs the main menu. It looks up eight named buttons, wires each press to a confirmation sound
 * and a Notify with a text code, and plays a switch sound when any button loses focus. On every
 * activation it decides which buttons show, stacks the visible ones in a column in list order,
 * links their up and down focus in a loop, and focuses the first. The menu music starts in
 * OnPreBeginPlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tomahawk.Runtime.Logic.UI;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Logic;
using MelmeVan.Logic.Audio;
using Tomahawk.Runtime;

namespace MelmeVan.Logic.UI
{
    public class MainMenuScene : XUIScene
    {
        XUIButton btMap;
        XUIButton btExit;
        XUIButton btOptions;
        XUIButton btEditor;
        XUIButton btCredits;
        XUIButton btNewGame;
        XUIButton btContinue;
        XUIButton btBuy;
        AudioManager audioManager;
        MelmeVanManager gameManager;
        /// <summary>
        /// Fixed top-to-bottom order of the menu, filled in OnInitialize; OnActivate lays out only
        /// the visible entries, in this order.
        /// </summary>
        List<XUIButton> buttons;

		#region XContanier methods

		protected override void OnInitialize ()
		{
			base.OnInitialize();

            buttons = new List<XUIButton>();

            // Results are cast and then used directly, so each named control must exist in the
            // scene as an XUIButton.
            btMap = (XUIButton)GetControlByName("btMap");
            buttons.Add(btMap);
            
            btContinue = (XUIButton)GetControlByName("btContinue");
            buttons.Add(btContinue);

            btNewGame = (XUIButton)GetControlByName("btNewGame");
            buttons.Add(btNewGame);

            btBuy = (XUIButton)GetControlByName("btBuy");
            buttons.Add(btBuy);

            btOptions = (XUIButton)GetControlByName("btOptions");
            buttons.Add(btOptions);

            btCredits = (XUIButton)GetControlByName("btCredits");
            buttons.Add(btCredits);

            btEditor = (XUIButton)GetControlByName("btEditor");
            buttons.Add(btEditor);

            btExit = (XUIButton)GetControlByName("btExit");
            buttons.Add(btExit);
            
            btExit.ButtonPressed += new ControlUserActivation(btExit_ButtonPressed);
            btEditor.ButtonPressed += new ControlUserActivation(btEditor_ButtonPressed);
            btMap.ButtonPressed += new ControlUserActivation(btMap_ButtonPressed);
            btOptions.ButtonPressed += new ControlUserActivation(btOptions_ButtonPressed);
            btCredits.ButtonPressed += new ControlUserActivation(btCredits_ButtonPressed);
            btNewGame.ButtonPressed += new ControlUserActivation(btNewGame_ButtonPressed);
            btContinue.ButtonPressed += new ControlUserActivation(btContinue_ButtonPressed);
            btBuy.ButtonPressed += new ControlUserActivation(btBuy_ButtonPressed);


            // All eight buttons share one handler that plays the switch sound when a button loses
            // focus.
            btExit.HasLostFocus += new FocusDelegate(bt_ButtonHasLostFocus);
            btEditor.HasLostFocus += new FocusDelegate(bt_ButtonHasLostFocus);
            btMap.HasLostFocus += new FocusDelegate(bt_ButtonHasLostFocus);
            btOptions.HasLostFocus += new FocusDelegate(bt_ButtonHasLostFocus);
            btCredits.HasLostFocus += new FocusDelegate(bt_ButtonHasLostFocus);
            btNewGame.HasLostFocus += new FocusDelegate(bt_ButtonHasLostFocus);
            btContinue.HasLostFocus += new FocusDelegate(bt_ButtonHasLostFocus);
            btBuy.HasLostFocus += new FocusDelegate(bt_ButtonHasLostFocus);

            audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");
            gameManager = (MelmeVanManager)XWorld.Instance.GetObject("MelmeVanManager");
            
		}

        /// <summary>
        /// Every press handler plays MenuOk before notifying; the codes are BUY, MAP, DEBUGEDITOR,
        /// CONTINUE, NEWGAME, EXIT, OPTIONS and CREDITS.
        /// </summary>
        void btBuy_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("BUY");
        }

		protected override void OnActivate ()
		{
			base.OnActivate();

            // Map and editor buttons are hidden on every activation, so they never enter the
            // layout below.
            btEditor.Visible = false;
            btMap.Visible = false;

            // Continue appears only when the last played level name is neither null nor empty.
            String last = gameManager.GetLastPlayedLevel();

            if (last != null && last != "") {
                btContinue.Visible = true;
            }
            else {
                btContinue.Visible = false;
            }

            // Buy is re-checked against the engine's trial flag each time the menu is shown.
            btBuy.Visible = Engine.Instance.IsTrialMode;

            // Aplicar la posición en pantalla del botón, depende de su
            // y variar dependiendo del botón.
            List<XUIButton> visibleButtons = new List<XUIButton>();
            foreach(XUIButton bt in buttons) {
                if (bt.Visible == true)
                {
                    visibleButtons.Add(bt);
                }
            }

            // With four visible buttons, they sit at x 600 and y 280, 320, 360 and 400. Button 0's
            // Up points to button 3 and button 3's Down points to button 0, so focus wraps both
            // ways. With a single button, Up and Down both refer to itself.
            for (int i = 0; i < visibleButtons.Count; ++i) {

                int up = i - 1;
                if (up < 0)
                {
                    up = visibleButtons.Count - 1;
                }

                int down = i + 1;
                if (down >= visibleButtons.Count)
                {
                    down = 0;
                }

                visibleButtons[i].SetPosition(600, 280 + (i * 40));

                visibleButtons[i].FocusReferences.Up = visibleButtons[up].UIName;
                visibleButtons[i].FocusReferences.Down = visibleButtons[down].UIName;
            }
            // Skips focusing when no button is visible; otherwise the first in list order gets
            // focus.
            if (visibleButtons.Count > 0)
            {
                visibleButtons[0].Focus();
            }
            
		}

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            // Starts the menu score using the audioManager fetched in OnInitialize.
            audioManager.PlayScore(MelmeVanManager.MusicScores.Menu);
        }

		#endregion

		#region Private methods

        #region All Buttons

        void btMap_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("MAP");
        }

        void btEditor_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("DEBUGEDITOR");
        }

		void btContinue_ButtonPressed(XUIControl sourceControl)
		{
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("CONTINUE");
        }

        void btNewGame_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("NEWGAME");
        }

        void btExit_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("EXIT");
        }

        void bt_ButtonHasLostFocus(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuSwitch);
        }
        void btOptions_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("OPTIONS");
        }
        void btCredits_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            Notify("CREDITS");
        }
        #endregion
        #endregion
    }
}
