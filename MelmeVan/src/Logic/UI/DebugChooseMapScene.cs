/*
 * Lists every .map file in the maps archetype folder as a vertically stacked button, followed by a
 * "Back to Main Menu" button. Focus wraps around in both directions. Pressing a map button plays a
 * sound and notifies the scene's owner with that file's full path; the back button notifies
 * "DONE".
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Rendering;
using MelmeVan.Logic.Map;
using MelmeVan.Logic.Map.Components;
using MelmeVan.Logic.Sprite;
using MelmeVan.Logic.Pawns;

using System.IO;
using MelmeVan.Logic.Audio;

namespace MelmeVan.Logic.UI
{
    public class DebugChooseMapScene : XUIScene
    {


        private AudioManager audioManager;

        protected override void OnInitialize()
        {
            // Input is configured before base.OnInitialize runs.
            InputConfig.Enabled = true;
            InputConfig.Keyboard = true;
            InputConfig.Player = PlayerInputFilter.One;

            audioManager = (AudioManager)XWorld.Instance.GetObject("AudioManager");

            base.OnInitialize();

            // The path is relative: ResolvePath looks for it in the process working directory, then
            // in the executable's folder.
            DirectoryInfo d = new DirectoryInfo(SerialBoost.ResolvePath(@"MelmeVan.Content\Archetypes\Maps"));
            FileInfo[] Files = d.GetFiles("*.map");

            List<XUIButton> buttons = new List<XUIButton>();

            int i = 0;
            foreach (FileInfo file in Files)
            {
                XUIButton btn = XWorld.Instance.CreateObject(false, typeof(XUIButton), this, "", "") as XUIButton;

                btn.TextComponent.Text = file.Name;
                btn.TextComponent.Unlocalized = true;
                btn.TextComponent.StyleName = "TipTextFont";
                btn.Position.Left = 640;
                // Buttons are stacked 30 pixels apart, so the third file sits at Top 60.
                btn.Position.Top = (i * 30);

                btn.Initialize();
                AddChildControl(btn);
                btn.ButtonPressed += button_ButtonPressed;
                btn.HasGotFocus += button_HasGotFocus;

                buttons.Add(btn);
                i++;
            }

            XUIButton exitbutton = XWorld.Instance.CreateObject(false, typeof(XUIButton), this, "", "") as XUIButton;

            exitbutton.TextComponent.Text = "Back to Main Menu";
            exitbutton.TextComponent.Unlocalized = true;
            exitbutton.TextComponent.StyleName = "TipTextFont";
            exitbutton.Position.Left = 640;
            // Placed 300 pixels below the end of the list: with 4 maps, i is 4, so the button sits
            // at Top 420.
            exitbutton.Position.Top = (300 + i * 30);

            exitbutton.Initialize();
            AddChildControl(exitbutton);
            exitbutton.ButtonPressed += exitbutton_ButtonPressed;
            exitbutton.HasGotFocus += button_HasGotFocus;

            buttons.Add(exitbutton);

            // Neighbours wrap around: with 3 buttons, button 0 goes up to button 2 and down to
            // button 1. Left and Right mirror Up and Down.
            for (i = 0; i < buttons.Count; i++)
            {
                int nextIndex = i + 1;
                if (nextIndex >= buttons.Count)
                {
                    nextIndex = 0;
                }

                int prevIndex = i - 1;
                if (prevIndex < 0)
                {
                    prevIndex = buttons.Count - 1;
                }

                buttons[i].FocusReferences.Up = buttons[prevIndex].UIName;
                buttons[i].FocusReferences.Down = buttons[nextIndex].UIName;
                buttons[i].FocusReferences.Left = buttons[prevIndex].UIName;
                buttons[i].FocusReferences.Right = buttons[nextIndex].UIName;
            }

            // There is always at least one button, because the exit button is added even when no
            // maps are found.
            buttons[0].Focus();
        }

        void exitbutton_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuBack);
            Notify("DONE");
        }

        private void button_HasGotFocus(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuSwitch);
        }

        /// <summary>
        /// The folder is read again and the button's text is matched against file names. If no file
        /// matches, the empty string is sent to Notify.
        /// </summary>
        void button_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            XUIButton button = sourceControl as XUIButton;
            string file = "";

            DirectoryInfo d = new DirectoryInfo(SerialBoost.ResolvePath(@"MelmeVan.Content\Archetypes\Maps"));
            FileInfo[] Files = d.GetFiles("*.map");

            foreach (FileInfo f in Files)
            {
                if (f.Name == button.TextComponent.Text)
                {
                    file = f.FullName;
                }
            }

            Notify(file);
        }
    }
}
