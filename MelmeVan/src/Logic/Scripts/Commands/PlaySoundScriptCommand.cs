/*
 * A script command that plays music or a sound effect, or stops the music, through the
 * AudioManager looked up by name. A non-empty Song is parsed, case-insensitively, into a music
 * score and played, and a non-empty Sound is parsed into a sound definition and started once per
 * trigger. When both are empty, the current music is stopped.
 */
namespace MelmeVan.Logic.Scripts.Commands
{
    using MelmeVan.Logic.Audio;
    using Microsoft.Xna.Framework.Audio;
    using System;
    using System.Xml.Serialization;
    using Tomahawk.Runtime.Logic;
 

    public class PlaySoundScriptCommand : ScriptCommand
    {
        [XmlElement("Song")]
        public string Song;

        [XmlElement("Sound")]
        public string Sound;

        /// <summary>
        /// Looked up at initialization; if it is missing, the cast gives null and OnUpdate does
        /// nothing.
        /// </summary>
        AudioManager audioManager;

		
        /// <summary>
        /// Cue of the sound started in this run; OnTrigger clears it.
        /// </summary>
        Cue cue;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.audioManager = XWorld.Instance.GetObject("AudioManager") as AudioManager;

        }

        public override void OnTrigger()
        {
            base.OnTrigger();
            cue = null;
        }

        public override bool OnUpdate(float elapsedTime)
        {
            if (this.audioManager != null)
            {
                if (Song != null && Song != "")
                {
                    // Enum.Parse throws if Song names no score.
                    this.audioManager.PlayScore((MelmeVanManager.MusicScores)Enum.Parse(typeof(MelmeVanManager.MusicScores),Song,true));
                }
                // The cue is cleared on each trigger, so the sound starts once each time the command runs.
                if (Sound != null && Sound != "" && cue == null)
                {
                    cue = this.audioManager.PlaySound((SoundDefinition)Enum.Parse(typeof(SoundDefinition), Sound, true));
                }
                //we want to stop any music
                if (string.IsNullOrEmpty(Song) && string.IsNullOrEmpty(Sound))
                {
                    this.audioManager.StopScore();
                    
                }
            }

            // The command finishes in the same update that starts or stops the audio.
            return true;
        }
    }
}
