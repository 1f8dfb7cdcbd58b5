/*
 * Drives a loading screen through a small state machine that fades its layers in, waits, and then
 * fades them out. On show it looks up its UI controls and timeline track by name and enters
 * ShowUp. In ShowUp the background, the silhouette, the text and gear indicators and, in
 * Interactive mode, the hint background fade in one after another. Once loading is done,
 * OnProcessInput sets the next flag: at once in NonInteractive mode, or on A or Enter in
 * Interactive mode. The None state then switches to Hide, which fades the layers out, and IsReady
 * and IsDone report to the base class through the background alpha.
 */
using Tomahawk.Runtime.LoadingScreens;
using Tomahawk.Runtime.Input;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Media;
using Tomahawk.Runtime;

namespace MelmeVan.Logic.LoadingScreens
{
    public class DalderiaLoadingScreen : LoadingScreen
    {
        /// <summary>
        /// Entry conditions. Only used on initialization of map if this screens is active.
        /// </summary>
        public enum LoadingModes
        {
            /// <summary>
            /// Default value of Mode, being the first member: the player must confirm, and a hint
            /// background is faded in.
            /// </summary>
            Interactive,
            NonInteractive,
        }

        /// <summary>
        /// Loading screen states.
        /// </summary>
        enum LoadingStates
        {
            None,
            ShowUp,
            Hide,
        }

        /// <summary>
        /// Title
        /// </summary>
        UIText txtContinue;

        /// <summary>
        /// Loading message
        /// </summary>
        UIText txtLoading;

        /// <summary>
        /// Gear image above the text.
        /// </summary>
        UIImage imgGear;
        UIImage imgGearDeco;
        UIImage imgA;

        /// <summary>
        /// Background image 
        /// </summary>
        UIImage bgImage;

        /// <summary>
        /// Character silouethe
        /// </summary>
        UIImage imgSilohuete;

        UIImage imgHintBg;

        /// <summary>
        /// Custom effect timeline for fading image effect.
        /// </summary>
        Tomahawk.Runtime.Timeline.TextureOffsetEffectTrack progressbarEffectTrack;

        /// <summary>
        /// If the screen has finished and we want to go to the next...
        /// </summary>
        bool next = false;

        /// <summary>
        /// Hall background (initial image) alpha
        /// </summary>
        float bgImageAlpha = 0.0f;

        int MAX_HINTS = 10;

        /// <summary>
        /// Silouethe alpha
        /// </summary>
        float siluetheAlpha = 0.0f;

        /// <summary>
        /// Color indicators alpha. This include the title and the title until we show the mask.
        /// </summary>
        float indicatorsAlpha = 0.0f;

        float hintAlpha = 0.0f;

        /// <summary>
        /// Effect speed
        /// </summary>
        float speed = 3.0f;
        float gearRotationSpeed = 1.75f;

        /// <summary>
        /// Player
        /// </summary>
        PlayerIndex defaultPlayerIndex;

        /// <summary>
        /// Current phase. The sequence runs ShowUp, then None, then Hide, and Hide has no exit in
        /// this class.
        /// </summary>
        LoadingStates curentState;

        /// <summary>
        /// Seconds accumulated over all updates; it drives the cycling loading text.
        /// </summary>
        float totalTime;

        private void changeState(LoadingStates newState)
        {
            curentState = newState;

            switch (newState)
            {
                case LoadingStates.None:
                    break;

                case LoadingStates.ShowUp:
                    // Everything starts transparent and next is cleared, so showing the screen
                    // again replays the whole fade-in rather than resuming it.
                    bgImageAlpha = 0.0f;
                    indicatorsAlpha = 0.0f;
                    hintAlpha = 0.0f;
                    siluetheAlpha = 0.0f;
                    next = false;

                    txtContinue.Visible = false;
                    txtLoading.Visible = true;
                    imgA.Visible = false;
                    break;

                case LoadingStates.Hide:

                    break;
            }
        }

        public bool IsClosing
        {
            get { return next; }
        }

        protected override void OnMessageReceived(string message)
        {
        }

        protected override void OnShow()
        {
            // Controls are resolved before changeState(ShowUp), because that call already sets
            // visibility on txtContinue, txtLoading and imgA.
            progressbarEffectTrack = Timeline.FindTrackByName<Tomahawk.Runtime.Timeline.TextureOffsetEffectTrack>("TextureOffset");
            bgImage = FindControlByName<UIImage>("BgImage");
            imgA = FindControlByName<UIImage>("imgA");
            imgGear = FindControlByName<UIImage>("imgGear");
            imgGearDeco = FindControlByName<UIImage>("imgGearDeco");
            txtContinue = FindControlByName<UIText>("txtContinue");
            txtLoading = FindControlByName<UIText>("txtLoading");

            imgSilohuete = FindControlByName<UIImage>("BgCharacters");

            imgHintBg = FindControlByName<UIImage>("HintBg");

            // Input is read only from the default player's gamepad, plus the keyboard.
            defaultPlayerIndex = Engine.Instance.PlayerManager.DefaultPlayer.GamepadIndex;

            changeState(LoadingStates.ShowUp);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            switch (curentState)
            {
                case LoadingStates.None:
                    // The screen waits here after the fade-in until OnProcessInput has set next.
                    if (next)
                        changeState(LoadingStates.Hide);
                    break;

                case LoadingStates.ShowUp:
                    // Each layer waits for the previous one to reach full alpha. With speed 3 a
                    // layer takes 1/3 s: at 0.016 s per frame the background gains 0.048 per frame
                    // and is opaque after 21 frames, so the full Interactive fade-in takes about
                    // 1.33 s.
                    bgImageAlpha = MathHelper.Clamp(bgImageAlpha + speed * elapsedTime, 0.0f, 1.0f);
                    if (bgImageAlpha >= 1.0f)
                    {
                        siluetheAlpha = MathHelper.Clamp(siluetheAlpha + speed * elapsedTime, 0.0f, 1.0f);
                        if (siluetheAlpha >= 1.0f)
                        {
                            indicatorsAlpha = MathHelper.Clamp(indicatorsAlpha + speed * elapsedTime, 0.0f, 1.0f);
                            if (indicatorsAlpha >= 1.0f)
                            {
                                if (Mode == LoadingModes.Interactive)
                                {
                                    hintAlpha = MathHelper.Clamp(hintAlpha + speed * elapsedTime, 0.0f, 1.0f);
                                    if (hintAlpha >= 1.0f)
                                    {
                                        changeState(LoadingStates.None);
                                    }
                                }
                                else
                                {
                                    // NonInteractive skips the hint fade, so the hint background
                                    // stays transparent.
                                    changeState(LoadingStates.None);
                                }
                            }
                        }

                        // Runs on every ShowUp frame once the background image is opaque, making
                        // the inherited background colour transparent.
                        BackgroundColor.A = 0; 
                    }
                    break;

                case LoadingStates.Hide:
                    // All layers fade out together at the same rate. IsDone turns true once the
                    // background reaches 0, about 1/3 s after Hide begins.
                    bgImageAlpha = MathHelper.Clamp(bgImageAlpha - speed * elapsedTime, 0.0f, 1.0f);
                    indicatorsAlpha = MathHelper.Clamp(indicatorsAlpha - speed * elapsedTime, 0.0f, 1.0f);
                    
                    if(Mode == LoadingModes.Interactive)
                        hintAlpha = MathHelper.Clamp(hintAlpha - speed * elapsedTime, 0.0f, 1.0f);
                    
                    siluetheAlpha = MathHelper.Clamp(siluetheAlpha - speed * elapsedTime, 0.0f, 1.0f);
                    break;
            }

            // Alphas are converted to bytes by truncation, so 0.5 gives 127.
            txtLoading.FontColor.A = (byte)(indicatorsAlpha * 255.0f);
            txtContinue.FontColor.A = (byte)(indicatorsAlpha * 255.0f);
            imgHintBg.Color.A = (byte)(hintAlpha * 255.0f);
            
            bgImage.Color.A = (byte)(bgImageAlpha * 255.0f);
            imgSilohuete.Color.A = (byte)(siluetheAlpha * 255.0f);

            imgGear.Color.A = (byte)(indicatorsAlpha * 255.0f);
            imgGearDeco.Color.A = (byte)(indicatorsAlpha * 255.0f);
            imgA.Color.A = (byte)(indicatorsAlpha * 255.0f);

            totalTime += elapsedTime;
            // The text advances two steps per second over four keys. At totalTime 1.3, 1.3*2 =
            // 2.6, which stays 2.6 after % 4 and truncates to 2, so the key is ##LOAD_LOADING_02.
            // The text wraps back to 00 every 2 s.
            int textID = (int)((totalTime * 2) % 4.0f);
            string loadingMsg;
            Engine.Instance.LocalizationManager.GetLocalizedString(string.Format("##LOAD_LOADING_{0}", textID.ToString("d2")), out loadingMsg);
            txtLoading.Text = loadingMsg;

            // While loading runs, the gear spins and the loading text shows. Afterwards
            // Interactive mode switches to the imgA prompt and the continue text, while
            // NonInteractive keeps the last visibility settings.
            if (!LoadingDone)
            {
                imgGear.Rotation += elapsedTime * gearRotationSpeed;
                imgA.Visible = false;
                imgGear.Visible = true;
                txtLoading.Visible = true;
                txtContinue.Visible = false;
            }
            else
            {
                if (Mode == LoadingModes.Interactive)
                {
                    imgGear.Visible = true;
                    imgA.Visible = true;
                    txtLoading.Visible = false;
                    txtContinue.Visible = true;
                }
            }
        }

        protected override void OnProcessInput(InputManager input)
        {
            if (LoadingDone)
            {
                if (Mode == LoadingModes.Interactive)
                {
                    // The press is ORed in, so next stays true once set, even on frames with no
                    // input, until changeState(ShowUp) clears it.
                    next |= input.TestButtonPressed(defaultPlayerIndex, InputManager.THGamePadButtons.A);
                    next |= input.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Enter);
                }
                else
                {
                    // NonInteractive closes as soon as loading reports done, with no input needed.
                    next = true;
                }
            }
        }

        public LoadingModes Mode
        {
            get;
            set;
        }

        protected override bool IsReady()
        {
            // The screen counts as ready once the background is fully opaque.
            return bgImageAlpha >= 1.0f;
        }

        protected override bool IsDone()
        {
            // Done only after a close was requested and the background has faded back to zero.
            return next && bgImageAlpha <= 0.0f;
        }
    }
}
