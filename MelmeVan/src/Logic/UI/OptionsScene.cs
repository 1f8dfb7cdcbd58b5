/*
 * Options screen that edits a GameOptions object live: each slider or language change is written
 * into it and applied at once through the game manager. LoadOptions binds that object, keeps a
 * snapshot of its values and sets the controls. It must be called before any control changes,
 * since the handlers write into the bound object. Cancelling with Escape or B restores the
 * snapshot, applies it and then triggers the OK button, which saves the options and calls Notify
 * with "OK".
 */
using System.Xml.Serialization;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using MelmeVan.Storage;
using Tomahawk.Runtime.Logic.UI;
using Microsoft.Xna.Framework;
using Tomahawk.Runtime.Input;
using MelmeVan.Logic.Audio;
using Tomahawk.Runtime.Localization;

namespace MelmeVan.Logic.UI
{
    public class OptionsScene : XUIScene
    {
        [XmlIgnore]
        public GameOptions gameOptions;

        MelmeVanManager gameManager;
        XUIButton btOk;
        XUISlider sliderMusicVol;
        XUISlider sliderFxVol;
        XUISlider sliderBrigthness;
        XUISlider sliderContrast;
        XUIValueList vlLanguage;
        /// <summary>
        /// False while LoadOptions fills the controls, so the value-changed handlers update
        /// gameOptions then without calling ApplyGameOptions.
        /// </summary>
        bool applyChanges;
        /// <summary>
        /// Snapshot of the options taken in LoadOptions and used to restore them on cancel.
        /// </summary>
        GameOptions copyOptions;

        private AudioManager audioManager;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Created once here; LoadOptions refills it on every call.
            copyOptions = new GameOptions();

            PausableObject = false;
            gameManager = (MelmeVanManager) XWorld.Instance.GetObject("MelmeVanManager");
            audioManager = (AudioManager) XWorld.Instance.GetObject("AudioManager");
            btOk = (XUIButton) GetControlByName("btOk");
            sliderBrigthness = (XUISlider) GetControlByName("sliderBrigthness");
            sliderContrast = (XUISlider) GetControlByName("sliderContrast");
            sliderFxVol = (XUISlider) GetControlByName("sliderFxVol");
            sliderMusicVol = (XUISlider) GetControlByName("sliderMusicVol");
            vlLanguage = (XUIValueList) GetControlByName("vlLanguage");
            
            btOk.ButtonPressed +=new ControlUserActivation(btOk_ButtonPressed);

            sliderBrigthness.ValueChanged +=new ValueDelegate(sliderBrigthness_ValueChanged);
            sliderContrast.ValueChanged +=new ValueDelegate(sliderContrast_ValueChanged);
            sliderFxVol.ValueChanged +=new ValueDelegate(sliderFxVol_ValueChanged);
            sliderMusicVol.ValueChanged +=new ValueDelegate(sliderMusicVol_ValueChanged);
            vlLanguage.ValueChanged +=new ValueDelegate(vlLanguage_ValueChanged);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            initializeKeypadInput();

            // The handler is detached while the language control is set from the engine's current
            // language, so this step neither writes gameOptions nor applies options.
            vlLanguage.ValueChanged -=new ValueDelegate(vlLanguage_ValueChanged);

            // The list index is 1 when the engine language string is Es, and 0 otherwise.
            if (Engine.Instance.LocalizationManager.CurrentLanguage.ToString() == "Es")
                vlLanguage.Value = 1;
            else
                vlLanguage.Value = 0;

            vlLanguage.ValueChanged +=new ValueDelegate(vlLanguage_ValueChanged);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
        }

        public void LoadOptions(GameOptions options)
        {
            applyChanges = false;
            gameOptions = options;

            copyOptions.Brightness = gameOptions.Brightness;
            copyOptions.Contrast = gameOptions.Contrast;
            copyOptions.FXVolume = gameOptions.FXVolume;
            copyOptions.Language = gameOptions.Language;
            copyOptions.MusicVolume = gameOptions.MusicVolume;
            copyOptions.OnlineServicesEnabled = gameOptions.OnlineServicesEnabled;
            copyOptions.VibrationEnabled = gameOptions.VibrationEnabled;


            // Stored option values are divided by ten for the sliders, so 7 becomes 0.7.
            sliderMusicVol.Value = (float)gameOptions.MusicVolume / 10;
            sliderFxVol.Value = (float)gameOptions.FXVolume / 10;
            sliderBrigthness.Value = (float)gameOptions.Brightness / 10;
            sliderContrast.Value = (float)gameOptions.Contrast / 10;
            sliderContrast.Value = (float)gameOptions.Contrast / 10;
            // The language enum value is cast to the list index, and the handler casts the index
            // back to the enum.
            vlLanguage.Value = (int) gameOptions.Language;

            applyChanges = true;
        }

        void btOk_ButtonPressed(XUIControl sourceControl)
        {
            audioManager.PlaySound(SoundDefinition.MenuOk);
            // Saving happens here for both OK and cancel, since cancel ends by activating this
            // button.
            gameManager.SaveGameOptions(true);
            Notify("OK");
        }

        void vlLanguage_ValueChanged(XUIPlaceableControl control, float prevValue, float currentValue)
        {
            playSliderFx(prevValue, currentValue);
            // Reads the control's Value rather than the currentValue argument.
            gameOptions.Language = (LocalizationManager.Language)vlLanguage.Value;

            if (applyChanges)
                gameManager.ApplyGameOptions();
        }

        void sliderMusicVol_ValueChanged(XUIPlaceableControl control, float prevValue, float currentValue)
        {
            playSliderFx(prevValue, currentValue);
            // The conversion truncates, so a slider value of 0.75 gives 7.
            gameOptions.MusicVolume = (int)(sliderMusicVol.Value * 10);

            if (applyChanges)
                gameManager.ApplyGameOptions();
        }

        void sliderFxVol_ValueChanged(XUIPlaceableControl control, float prevValue, float currentValue)
        {
            // Uses the same times-ten truncating conversion as the other sliders.
            gameOptions.FXVolume = (int)(sliderFxVol.Value * 10);
            
            if (applyChanges)
                gameManager.ApplyGameOptions();
        }

        void sliderBrigthness_ValueChanged(XUIPlaceableControl control, float prevValue, float currentValue)
        {
            playSliderFx(prevValue, currentValue);
            gameOptions.Brightness = (int)(sliderBrigthness.Value * 10);

            if (applyChanges)
                gameManager.ApplyGameOptions();
        }

        void sliderContrast_ValueChanged(XUIPlaceableControl control, float prevValue, float currentValue)
        {
            playSliderFx(prevValue, currentValue);
            gameOptions.Contrast = (int) (sliderContrast.Value * 10);

            if (applyChanges)
                gameManager.ApplyGameOptions();
        }

        void playSliderFx(float prevValue, float currentValue)
        {
            if (applyChanges)
            {
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            Tomahawk.Runtime.Player.PlayerManager.Player player;
            Tomahawk.Runtime.Input.InputManager inputManager;
            
            // No input is checked while the scene counts as recently activated.
            if (RecentlyActivated)
                return;

            if (Active)
            {
                player = Engine.Instance.PlayerManager.DefaultPlayer;
                inputManager = Engine.Instance.InputManager;

                // Without a default player, cancel input is not checked.
                if (player != null)
                {
                    if (inputManager.TestKeyboardPressed(Microsoft.Xna.Framework.Input.Keys.Escape) ||
                        inputManager.TestButtonPressed(player.GamepadIndex, InputManager.THGamePadButtons.B))
                    {
                        // Every option field is restored from the snapshot, including the two that
                        // this scene has no control for.
                        gameOptions.Brightness = copyOptions.Brightness;
                        gameOptions.Contrast = copyOptions.Contrast;
                        gameOptions.FXVolume = copyOptions.FXVolume;
                        gameOptions.Language = copyOptions.Language;
                        gameOptions.MusicVolume = copyOptions.MusicVolume;
                        gameOptions.OnlineServicesEnabled = copyOptions.OnlineServicesEnabled;
                        gameOptions.VibrationEnabled = copyOptions.VibrationEnabled;

                        // The restored values are applied before the OK button runs, so the save
                        // it triggers writes the snapshot values.
                        gameManager.ApplyGameOptions();

                        btOk.UserActivate();
                    }
                }
            }
        }

    }
}
