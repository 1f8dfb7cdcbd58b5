/*
 * Turns game sound identifiers into named common cues and forwards music start and stop requests,
 * all through the MelmeVanManager object that OnInitialize fetches from the world. PlaySound is a
 * fixed lookup from SoundDefinition to a cue name passed to PlayCommonFx, and it hands back
 * whatever cue that call returns. PlayScore and StopScore delegate to the same manager, and
 * PlayScore also records the score it last asked for. OnInitialize has to run before any play or
 * stop call, since each of them dereferences the fetched manager.
 */
using System.Linq;
using Tomahawk.Runtime.Logic;
using Microsoft.Xna.Framework.Audio;
using MelmeVan.Logic.Audio;
using MelmeVan.Logic;
using Tomahawk.Runtime.Logic.UI;

namespace MelmeVan.Logic
{
    /// <summary>
    /// Sound manager that will be used from out (all audios will be properly managed)
    /// </summary>
    class AudioManager : XObject
    {
        /// <summary>
        /// Found by name with an 'as' cast, so it is null if the world holds no object by that name
        /// or the object is of another type; the public methods here use it without a check.
        /// </summary>
        MelmeVanManager gameManager;

        /// <summary>
        /// Last score handed to PlayScore; StopScore does not clear it, so after a stop it still
        /// names the stopped score.
        /// </summary>
        MelmeVanManager.MusicScores currentScore;

        protected override void OnInitialize()
        {

            UpdateRequired = true;

            PausableObject = true;

            gameManager = XWorld.Instance.GetObject("MelmeVanManager") as MelmeVanManager;

            base.OnInitialize();
        }

        /// <summary>
        /// Play a sound with the given parameters.
        /// </summary>
        /// <param name="sound"></param>
        /// <returns></returns>
        public Cue PlaySound(SoundDefinition sound)
        {
            Cue createdCue = null;

            // Every case builds a fixed 'Name@Common' cue name. Several identifiers share a cue:
            // Pause and OpenTip both play TipPopUp, and OpenAudioTool and CloseAudioTool both play
            // AudioBoxPopUp. DeviceShow plays FrogDevice.
            switch (sound)
            {
                case SoundDefinition.Jump: createdCue = gameManager.PlayCommonFx("PlayerJump@Common"); break;

                case SoundDefinition.Stept: createdCue = gameManager.PlayCommonFx("FootStept@Common"); break;

                case SoundDefinition.Die: createdCue = gameManager.PlayCommonFx("PlayerDies@Common"); break;

                case SoundDefinition.Land: createdCue = gameManager.PlayCommonFx("saraDrop@Common"); break;

                case SoundDefinition.Cricket: createdCue = gameManager.PlayCommonFx("Cricket@Common"); break;

                case SoundDefinition.Snore: createdCue = gameManager.PlayCommonFx("Snore@Common"); break;

                case SoundDefinition.Miau: createdCue = gameManager.PlayCommonFx("Miau@Common"); break;

                case SoundDefinition.Miau2: createdCue = gameManager.PlayCommonFx("MiauB@Common"); break;

                case SoundDefinition.Miau3: createdCue = gameManager.PlayCommonFx("MiauC@Common"); break;

                case SoundDefinition.CatPurr: createdCue = gameManager.PlayCommonFx("CatPurr@Common"); break;

                case SoundDefinition.Birds: createdCue = gameManager.PlayCommonFx("Birds@Common"); break;

                case SoundDefinition.Waterfall: createdCue = gameManager.PlayCommonFx("WaterFall@Common"); break;

                case SoundDefinition.Ring: createdCue = gameManager.PlayCommonFx("PhoneRing@Common"); break;

                case SoundDefinition.Pause: createdCue = gameManager.PlayCommonFx("TipPopUp@Common"); break;

                case SoundDefinition.OpenTip: createdCue = gameManager.PlayCommonFx("TipPopUp@Common"); break;

                case SoundDefinition.CloseTip: createdCue = gameManager.PlayCommonFx("TipClose@Common"); break;

                case SoundDefinition.OpenAudioTool: createdCue = gameManager.PlayCommonFx("AudioBoxPopUp@Common"); break;

                case SoundDefinition.CloseAudioTool: createdCue = gameManager.PlayCommonFx("AudioBoxPopUp@Common"); break;

                case SoundDefinition.ChangeFrecuency: createdCue = gameManager.PlayCommonFx("ChangeFrecuency@Common"); break;

                case SoundDefinition.HappyBaby: createdCue = gameManager.PlayCommonFx("HappyBaby@Common"); break;

                case SoundDefinition.MenuOk: createdCue = gameManager.PlayCommonFx("MenuOk@Common"); break;

                case SoundDefinition.MenuSwitch: createdCue = gameManager.PlayCommonFx("MenuSwitch@Common"); break;

                case SoundDefinition.MenuBack: createdCue = gameManager.PlayCommonFx("MenuBack@Common"); break;

                case SoundDefinition.Wind: createdCue = gameManager.PlayCommonFx("Wind@Common"); break;

                case SoundDefinition.Bee: createdCue = gameManager.PlayCommonFx("Bee@Common"); break;

                case SoundDefinition.Rocks: createdCue = gameManager.PlayCommonFx("Rocks@Common"); break;

                case SoundDefinition.Earthquake: createdCue = gameManager.PlayCommonFx("Earthquake@Common"); break;

                case SoundDefinition.Frog: createdCue = gameManager.PlayCommonFx("Frog@Common"); break;

                case SoundDefinition.FrogSand: createdCue = gameManager.PlayCommonFx("FrogSand@Common"); break;

                case SoundDefinition.DeviceShow: createdCue = gameManager.PlayCommonFx("FrogDevice@Common"); break;

                case SoundDefinition.DeviceTaken: createdCue = gameManager.PlayCommonFx("DeviceTaken@Common"); break;

                case SoundDefinition.Slap: createdCue = gameManager.PlayCommonFx("Slap@Common"); break;
            }

            // Null when the identifier has no case above; otherwise it is the cue PlayCommonFx
            // returned, which the caller may keep.
            return createdCue;
        }

        /// <summary>
        /// Play a music score with its name
        /// </summary>
        /// <param name="scoreName"></param>
        public void PlayScore(MelmeVanManager.MusicScores scoreName)
        {
            gameManager.PlayMusicScore(scoreName);
            currentScore = scoreName;
        }

        /// <summary>
        /// Stop current music
        /// </summary>
        public void StopScore()
        {
            // Passes true to the manager's StopMusicScore, which decides what that flag selects.
            gameManager.StopMusicScore(true);
        }
        
    }
}
