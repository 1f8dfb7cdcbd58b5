/*
 * Lets the player pick a frequency level from 0 to 4 on the current map. Five chart images named
 * Frec0 to Frec4 are looked up at initialization. Each activation fetches input, the default
 * player and the map, then shows only the chart matching the map's FrecuencyLevel. While the scene
 * is visible, each press lowers or raises the level within range, plays a sound and refreshes the
 * charts.
 */
using System.Collections.Generic;
using Tomahawk.Runtime.Logic.UI;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Input;
using Tomahawk.Runtime.Player;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;

namespace MelmeVan.Logic.UI
{
    public class AudiogramToolScene : XUIScene
    {
        /// <summary>
        /// Equals the last chart index, since loadCharts adds five images.
        /// </summary>
        private int maxFrecuency = 4;
        private InputManager im;
        private PlayerManager.Player player;
        private XUIImage audiogramBackGround;
        private List<XUIImage> charts;
        private Map.Map currentMap;

        private int minFrecuency = 0;
        private AudioManager audioManager;
        private Microsoft.Xna.Framework.Audio.Cue cue;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            this.PausableObject = false;

            audiogramBackGround = this.GetControlByName("AudiogramBackGround") as XUIImage;

            this.loadCharts();

            audioManager = XWorld.Instance.GetObject("AudioManager") as AudioManager;
        }

        private void loadCharts()
        {
            charts = new List<XUIImage>();

            charts.Add(GetControlByName("Frec0") as XUIImage);
            charts.Add(GetControlByName("Frec1") as XUIImage);
            charts.Add(GetControlByName("Frec2") as XUIImage);
            charts.Add(GetControlByName("Frec3") as XUIImage);
            charts.Add(GetControlByName("Frec4") as XUIImage);
        }

        protected override void OnPreBeginPlay()
        {
            base.OnPreBeginPlay();

            // The returned cue is kept paused in the cue field. Sounds in OnUpdate come from
            // separate PlaySound calls.
            cue = audioManager.PlaySound(Audio.SoundDefinition.ChangeFrecuency);
            cue.Pause();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Input is read only while visible. D-pad Left or the Down key lowers the level, and
            // D-pad Right or the Up key raises it; both can apply in one frame and cancel out.
            // Example: at level 4 a raise is ignored and no sound plays.
            if (Visible)
            {
                if (im.TestDPadButtonPressed(player.GamepadIndex, InputManager.THDPadKeys.Left) ||
                   im.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Down))
                {
                    if (currentMap.FrecuencyLevel > minFrecuency)
                    {
                        currentMap.FrecuencyLevel--;
                        audioManager.PlaySound(Audio.SoundDefinition.ChangeFrecuency);
                        this.updateCharts();
                       
                    }
                        
                }

                if (im.TestDPadButtonPressed(player.GamepadIndex, InputManager.THDPadKeys.Right) ||
                       im.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Up))
                {
                    if (currentMap.FrecuencyLevel < maxFrecuency)
                    {
                        currentMap.FrecuencyLevel++;
                        audioManager.PlaySound(Audio.SoundDefinition.ChangeFrecuency);
                        this.updateCharts();
                        
                    }
                }

                
            }


        }

        /// <summary>
        /// Hides every chart, then shows the one indexed by FrecuencyLevel. A level outside 0..4
        /// makes the list index throw.
        /// </summary>
        private void updateCharts()
        {
            foreach(XUIImage chart in charts)
                chart.Visible = false;

            charts[currentMap.FrecuencyLevel].Visible = true;
        }

        /// <summary>
        /// im, player and currentMap are set only here, so OnUpdate relies on activation having
        /// happened first. The map is looked up by the object name "Map".
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            im = Engine.Instance.InputManager;
            player = Engine.Instance.PlayerManager.DefaultPlayer;

            currentMap = XWorld.Instance.GetObject("Map") as Map.Map;

            this.updateCharts();
        }

       
    }
}
